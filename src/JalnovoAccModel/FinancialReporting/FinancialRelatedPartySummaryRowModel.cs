/*
 * Holds one summary row per related party, with party and relation titles, debit, credit, a
 * current amount and a nullable comparative amount.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialRelatedPartySummaryRowModel
    {
        public Guid RelatedPartyID { get; set; }
        public string PartyTitle { get; set; }
        public string RelationTitleFa { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal? ComparativeAmount { get; set; }
    }
}
