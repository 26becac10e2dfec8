/*
 * Holds a short view of a taxonomy line: its id, LineCode and TitleFa.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialCashFlowTargetLineModel
    {
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string TitleFa { get; set; }
    }
}
