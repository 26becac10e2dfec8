/*
 * Records a saved presentation of one reporting run under a profile, with an optional comparative
 * run, a byte ScaleCode, a title and a creation time, without the print header's profile title,
 * year and period fields.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPresentationSnapshotModel
    {
        public Guid PresentationSnapshotID { get; set; }
        public Guid ReportingRunID { get; set; }
        public Guid? ComparativeRunID { get; set; }
        public Guid PresentationProfileID { get; set; }
        public byte ScaleCode { get; set; }
        public string SnapshotTitleFa { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
