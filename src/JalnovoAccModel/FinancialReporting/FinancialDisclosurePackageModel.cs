/*
 * Ties a reporting run to a presentation profile, with an optional ComparativeRunID that stays
 * null when no second run is attached.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosurePackageModel
    {
        public Guid DisclosurePackageID { get; set; }
        public Guid ReportingRunID { get; set; }
        public Guid? ComparativeRunID { get; set; }
        public Guid PresentationProfileID { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
