/*
 * One movement of a Chkd within a TransChkd batch, carrying its own date, OperKind, bank, cash and
 * year fields named like the master's.
 */
using System;

namespace JalnovoAccModel
{
    public class TransChkdModel
    {
        public Guid GTransChkdID { get; set; }
        public Guid GTransChkdMasterId { get; set; }
        public Guid GChkdID { get; set; }
        /// <summary>
        /// RowId is an int set by the caller; nothing here numbers rows.
        /// </summary>
        public int RowId { get; set; }
        public string TransDate { get; set; }
        public byte OperKind { get; set; }
        public string Description { get; set; }
        public Guid GBankId { get; set; }
        public Guid GCashId { get; set; }
        public Guid GSrcCashId { get; set; }
        public string TransNo { get; set; }
        public int FinancialYear { get; set; }
        /// <summary>
        /// CheckStatus is a free string, unlike the byte OperKind.
        /// </summary>
        public string CheckStatus { get; set; }
        public Guid GCompanyID { get; set; }
        public Guid GSubDetailId_Par { get; set; }
        public Guid GOperId { get; set; }
    }
}
