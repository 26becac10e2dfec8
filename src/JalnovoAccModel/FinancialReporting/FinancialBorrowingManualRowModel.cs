/*
 * Holds one manually entered borrowing row, tied to a reporting run by ReportingRunID, ordered by
 * SortOrder and switched by IsActive.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialBorrowingManualRowModel
    {
        public Guid BorrowingRowID { get; set; }
        public Guid ReportingRunID { get; set; }
        public string LenderName { get; set; }
        public decimal CurrentAmount { get; set; }
        /// <summary>
        /// Nullable, so a missing comparative figure stays apart from zero.
        /// </summary>
        public decimal? ComparativeAmount { get; set; }
        public int SortOrder { get; set; }
        public bool IsActive { get; set; }
    }
}
