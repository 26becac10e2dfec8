/*
 * Holds one summary row keyed by GChattelsKindID, with debit, credit, a current amount and a
 * nullable comparative amount.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPpeSummaryRowModel
    {
        public Guid GChattelsKindID { get; set; }
        public string TitleFa { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal? ComparativeAmount { get; set; }
    }
}
