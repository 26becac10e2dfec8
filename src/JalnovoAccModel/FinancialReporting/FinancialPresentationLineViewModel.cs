/*
 * Holds one line as shown under a presentation profile, with a byte line type, an int level and
 * sort order, an optional disclosure code, and a current amount beside a nullable comparative
 * amount.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPresentationLineViewModel
    {
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string TitleFa { get; set; }
        public byte LineTypeCode { get; set; }
        public int LineLevel { get; set; }
        public int SortOrder { get; set; }
        public string DisclosureCode { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal? ComparativeAmount { get; set; }
    }
}
