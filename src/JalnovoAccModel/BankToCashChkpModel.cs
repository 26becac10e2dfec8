/*
 * Carries one bank-to-cash cheque operation. It has its date and serial, the cash through GCashID
 * and CashM, cheque amount, date and status fields, the bank ids with SubDetail ids suffixed 4, 5
 * and 6, and the resulting Sanad.
 */
using System;

namespace JalnovoAccModel
{
    public class BankToCashChkpModel
    {
        public Guid GBankToCashID { get; set; }
        public string BankToCashDate { get; set; }
        public Guid GSerialID { get; set; }
        public int SerialID { get; set; }
        public string Description { get; set; }
        public Guid GCashID { get; set; }
        public CashModel CashM { get; set; }
        public Guid GCompanyID { get; set; }
        public double CheckPrice { get; set; }
        public string CheckFor { get; set; }
        public string CheckSubject { get; set; }
        public string CheckDate { get; set; }
        public string CheckStatus { get; set; }
        public int OperKind { get; set; }
        public Guid GBankID { get; set; }
        public Guid GBankSubDetailID4 { get; set; }
        public Guid GBankSubDetailID5 { get; set; }
        public Guid GBankSubDetailID6 { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        /// <summary>
        /// SanadM starts as an empty SanadModel, so it is never null on a new instance, while CashM
        /// starts null until it is set.
        /// </summary>
        public SanadModel SanadM { get; set; } = new SanadModel();
    }
}
