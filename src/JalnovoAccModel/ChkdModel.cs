/*
 * Holds one Chkd record: identity, number, amount and texts, the operation and cash it came
 * through, bank account and branch, and Dar and Par SubDetail ids with names. It also holds owner
 * details, Sayad registration fields, and a string date for each state the record can reach. RowId
 * and MaxRowId sit beside the data fields.
 */
using System;

namespace JalnovoAccModel
{
    public class ChkdModel
    {
        public Guid GChkdID { get; set; }
        public int ChkdID { get; set; }
        public string CheckNo { get; set; }
        public string SarDate { get; set; }
        public string OrginalSarDate { get; set; }
        public decimal CheckPrice { get; set; }
        public string CheckFor { get; set; }
        public string CheckSubject { get; set; }
        public string DaryaftDate { get; set; }
        public Guid GOperID { get; set; }
        public byte OperKind { get; set; }
        public string CheckStatus { get; set; }
        public string HesabNo { get; set; }
        public string BranchName { get; set; }
        public Guid GCashID { get; set; }
        public Guid GParID { get; set; }
        public Guid GDarJarID { get; set; }
        public string BackNumber { get; set; }
        public string DarJarDate { get; set; }
        public Guid GAccountId { get; set; }
        public AccountNoModel AccountNo { get; set; }
        public CashModel Cash { get; set; }
        /// <summary>
        /// Cash and OldCash are two separate CashModel references, and both are null on a new
        /// instance.
        /// </summary>
        public CashModel OldCash { get; set; }
        public string VosolDate { get; set; }
        public Guid GSubDetailId_Dar { get; set; }
        public Guid GSubDetailId5_Dar { get; set; }
        public Guid GSubDetailId6_Dar { get; set; }
        public Guid GSubDetailId_Par { get; set; }
        public string SubDetailName_Dar { get; set; }
        public string SubDetailName_Par { get; set; }
        public string OwnerNationalId { get; set; }
        public byte OwnerChkdType { get; set; }
        public string ChkdBabat { get; set; }
        public byte OwnerMantaghe { get; set; }
        public Guid GCompanyID { get; set; }
        public int DaryaftTypeCode { get; set; }
        public bool IsRegSayad { get; set; }
        public string SayadDate { get; set; }
        public string SayadPeygiriNo { get; set; }
        public string SayadDesc { get; set; }
        /// <summary>
        /// VakhastFromBankDate through LockDate are plain strings that stay null until set, and
        /// nothing in this class ties them to CheckStatus.
        /// </summary>
        public string VakhastFromBankDate { get; set; }
        public string VakhastFromCustomerDate { get; set; }
        public string NaghdDate { get; set; }
        public string ReturnToCustomerDate { get; set; }
        public string CashDate { get; set; }
        public string LockDate { get; set; }
        /// <summary>
        /// RowId and MaxRowId are plain ints that start at zero.
        /// </summary>
        public int RowId { get; set; }
        public int MaxRowId { get; set; }
    }
}
