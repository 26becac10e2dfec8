/*
 * Holds one line in a formula breakdown: the taxonomy line, an int Sign, the Amount, and
 * SignedAmount, which this class does not compute from the other two.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialFormulaDrilldownItemModel
    {
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string TitleFa { get; set; }
        public int Sign { get; set; }
        public decimal Amount { get; set; }
        public decimal SignedAmount { get; set; }
    }
}
