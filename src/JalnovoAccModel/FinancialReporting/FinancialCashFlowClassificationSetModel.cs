/*
 * Describes one numbered cash-flow classification set for a financial year and taxonomy version,
 * with a byte status and an optional SourceSetID that refers to another set.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialCashFlowClassificationSetModel
    {
        public Guid CashFlowClassificationSetID { get; set; }
        public int FinancialYear { get; set; }
        public int SetNo { get; set; }
        public Guid TaxonomyVersionID { get; set; }
        public byte StatusCode { get; set; }
        public Guid? SourceSetID { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
