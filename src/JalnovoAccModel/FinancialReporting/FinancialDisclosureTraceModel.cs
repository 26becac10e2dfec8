/*
 * Holds one posting line behind a disclosure amount: the GSanadID, SanadNo and SanadDate it comes
 * from, its account, and Debit, Credit and Amount as separate stored fields.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureTraceModel
    {
        public byte PeriodCode { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        /// <summary>
        /// Text, so the type enforces no date format.
        /// </summary>
        public string SanadDate { get; set; }
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public string Description { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Amount { get; set; }
    }
}
