/*
 * Describes one taxonomy version from FromFinancialYear on; ToFinancialYear is nullable, so a
 * version with no end year leaves it null.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialTaxonomyVersionModel
    {
        public Guid TaxonomyVersionID { get; set; }
        public string VersionCode { get; set; }
        public string TitleFa { get; set; }
        public int FromFinancialYear { get; set; }
        public int? ToFinancialYear { get; set; }
        public bool IsActive { get; set; }
    }
}
