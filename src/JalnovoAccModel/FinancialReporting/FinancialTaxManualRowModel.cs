/*
 * Holds one manually entered tax row for a reporting run, grouped by the SectionCode string,
 * ordered by SortOrder and switched by IsActive.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialTaxManualRowModel
    {
        public Guid TaxManualRowID { get; set; }
        public Guid ReportingRunID { get; set; }
        public string SectionCode { get; set; }
        public string RowTitleFa { get; set; }
        public decimal Amount { get; set; }
        public int SortOrder { get; set; }
        public bool IsActive { get; set; }
    }
}
