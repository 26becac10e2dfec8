/*
 * Holds display settings tied to a taxonomy version: a code, title, an int MaxLineLevel, whether
 * zero lines show, and IsDefault and IsActive flags; nothing here stops two profiles from both
 * being default.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPresentationProfileModel
    {
        public Guid PresentationProfileID { get; set; }
        public Guid TaxonomyVersionID { get; set; }
        public string ProfileCode { get; set; }
        public string TitleFa { get; set; }
        public int MaxLineLevel { get; set; }
        public bool ShowZeroLines { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }
    }
}
