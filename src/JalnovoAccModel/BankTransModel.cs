/*
 * Holds the header of a bank transaction for one account, with number, date, financial year, and
 * created and updated stamps; it owns its lines in LstBankTransDetail.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class BankTransModel
    {
        public Guid GBankTransID { get; set; }
        public Guid GAccountID { get; set; }
        public string AccountName { get; set; }
        public string BankTransNo { get; set; }
        public string BankTransDate { get; set; }
        public int FinancialYear { get; set; }
        public Guid BankTransCreatedBy { get; set; }
        public string BankTransCreatedDate { get; set; }
        public Guid BankTransUpdatedBy { get; set; }
        public string BankTransUpdatedDate { get; set; }
        /// <summary>
        /// The list starts empty, so lines can be added without a null check.
        /// </summary>
        public List<BankTransDetailModel> LstBankTransDetail { get; set; } = new List<BankTransDetailModel>();
    }
}
