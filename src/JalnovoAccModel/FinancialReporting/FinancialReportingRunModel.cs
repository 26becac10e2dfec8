/*
 * Describes one numbered reporting run for a financial year and a period given as PeriodStart and
 * PeriodEnd strings, tied to the mapping set and taxonomy version it used, with stored error and
 * warning counts.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialReportingRunModel
    {
        public Guid ReportingRunID { get; set; }
        public int FinancialYear { get; set; }
        public string PeriodStart { get; set; }
        public string PeriodEnd { get; set; }
        public int RunNo { get; set; }
        public Guid MappingSetID { get; set; }
        public Guid TaxonomyVersionID { get; set; }
        public int ErrorCount { get; set; }
        public int WarningCount { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
