/*
 * Holds the header for printing a snapshot: the runs, profile and its title, financial year,
 * period bounds, a byte ScaleCode, the snapshot title and creation time.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPresentationPrintSnapshotModel
    {
        public Guid PresentationSnapshotID { get; set; }
        public Guid ReportingRunID { get; set; }
        public Guid? ComparativeRunID { get; set; }
        public Guid PresentationProfileID { get; set; }
        public string ProfileTitleFa { get; set; }
        public int FinancialYear { get; set; }
        /// <summary>
        /// PeriodStart and PeriodEnd are strings, while CreatedAt is a DateTime, so only CreatedAt
        /// has a format fixed by its type.
        /// </summary>
        public string PeriodStart { get; set; }
        public string PeriodEnd { get; set; }
        public byte ScaleCode { get; set; }
        public string SnapshotTitleFa { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
