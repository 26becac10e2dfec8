/*
 * Holds the amounts for one taxonomy line in a disclosure; ComparativeAmount is nullable, so a
 * missing comparative figure stays null rather than zero.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureLineModel
    {
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string TitleFa { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal? ComparativeAmount { get; set; }
    }
}
