/*
 * Holds one line of a bank transaction, tied to its parent by GBankTransID. The line posts a Debit
 * or Credit amount to GAccID with up to three SubDetail ids and a line type code.
 */
using System;

namespace JalnovoAccModel
{
    public class BankTransDetailModel
    {
        public Guid BankTransDetailID { get; set; }
        public Guid GBankTransID { get; set; }
        public string BankTransDate { get; set; }
        public byte ArticleTypeCode { get; set; }
        public Guid GAccID { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GSubDetailID5 { get; set; }
        public Guid GSubDetailID6 { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public string Description { get; set; }
    }
}
