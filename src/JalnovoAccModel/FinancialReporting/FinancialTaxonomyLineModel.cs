/*
 * Describes one line of a taxonomy version, placed in a tree by the ParentLineCode string and
 * LineLevel, ordered by SortOrder, with flags for mapping and for being active.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialTaxonomyLineModel
    {
        public Guid TaxonomyLineID { get; set; }
        public Guid TaxonomyVersionID { get; set; }
        public string LineCode { get; set; }
        public string TitleFa { get; set; }
        public string StatementCode { get; set; }
        public string ParentLineCode { get; set; }
        public byte LineTypeCode { get; set; }
        /// <summary>
        /// A short, so it can hold any value in that range; nothing here limits it to a sign such
        /// as 1 or -1.
        /// </summary>
        public short BalanceSign { get; set; }
        public int SortOrder { get; set; }
        public int LineLevel { get; set; }
        public bool AllowMapping { get; set; }
        public bool IsActive { get; set; }
        public string DisclosureCode { get; set; }
    }
}
