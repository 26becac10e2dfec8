/*
 * Holds one summary row keyed by an int InvKalaTypeID and an account, with debit, credit, a
 * current amount and a nullable comparative amount.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialInventorySummaryRowModel
    {
        public int InvKalaTypeID { get; set; }
        public Guid GAccID { get; set; }
        public string TitleFa { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal? ComparativeAmount { get; set; }
    }
}
