/*
 * Links a taxonomy line to a LegacyCode and the formula text in FormulaEng, all kept as plain
 * strings.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialLegacyFormulaModel
    {
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string LineTitleFa { get; set; }
        public string LegacyCode { get; set; }
        public string FormulaEng { get; set; }
    }
}
