/*
 * Holds one row of an equity change grid, keyed by a taxonomy line, with one amount per equity
 * column.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialEquityChangeRowModel
    {
        public Guid RowTaxonomyLineID { get; set; }
        public string RowCode { get; set; }
        public string RowTitleFa { get; set; }
        public int SortOrder { get; set; }
        public decimal CapitalAmount { get; set; }
        public decimal LegalReserveAmount { get; set; }
        public decimal OtherReserveAmount { get; set; }
        public decimal RetainedEarningsAmount { get; set; }
        /// <summary>
        /// Stored, not summed here from the four column amounts, so it can differ from their total
        /// if a caller sets it that way.
        /// </summary>
        public decimal TotalAmount { get; set; }
    }
}
