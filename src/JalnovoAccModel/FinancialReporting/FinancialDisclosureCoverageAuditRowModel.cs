/*
 * Holds one audit row per disclosure note: counts of lines and schedule rows, whether narrative
 * exists, and an IsCovered flag that is stored, not derived.
 */
namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureCoverageAuditRowModel
    {
        public int NoteNo { get; set; }
        public string DisclosureCode { get; set; }
        public string TitleFa { get; set; }
        public int LineCount { get; set; }
        public int ScheduleRowCount { get; set; }
        public bool HasNarrative { get; set; }
        public bool IsCovered { get; set; }
    }
}
