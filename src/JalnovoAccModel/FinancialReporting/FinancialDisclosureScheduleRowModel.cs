/*
 * Holds one ordered schedule line with its current amount and an optional comparative amount;
 * FinancialPresentationPrintPackageModel uses it for each of its schedule lists.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureScheduleRowModel
    {
        public int SortOrder { get; set; }
        public string RowTitleFa { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal? ComparativeAmount { get; set; }
        /// <summary>
        /// Nullable, so a schedule row need not point at an account.
        /// </summary>
        public Guid? GAccID { get; set; }
    }
}
