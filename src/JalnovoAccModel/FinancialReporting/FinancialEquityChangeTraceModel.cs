/*
 * Holds one posting behind an equity change cell, found by the ColumnLineCode string, with its
 * GSanadID, SanadNo, date, a byte OperKind, the account, and Debit, Credit and Amount.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialEquityChangeTraceModel
    {
        public string ColumnLineCode { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        /// <summary>
        /// Text, so no date format is enforced by the type.
        /// </summary>
        public string SanadDate { get; set; }
        public byte OperKind { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Amount { get; set; }
    }
}
