/*
 * Builds a SQL filter fragment for listing Chkd records by status and passes it, with GuCode and a
 * cash id, to ChkdDAL. Delete and insert-or-update calls are also passed through. All calls use
 * null connection and transaction and an optional DatabaseName.
 */
using System;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;
using System.Transactions;

using System.Collections.Generic;
namespace ZalnoNix
{
    [DataObject]
    public class ChkdBLL
    {
        public ChkdBLL()
        {
        }

        bool CanDelete(ChkdModel chkdModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(ChkdModel chkdModel, string DatabaseName = "")
        {

            if (!CanDelete(chkdModel, DatabaseName))

                return;

            ChkdDAL.Delete(chkdModel.GChkdID, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<ChkdModel> SelectAllByStatus(string m_Status, Guid GuCode, Guid GCashId = default(Guid), bool ShowTazmin = true, string DatabaseName = "")
        {

            // Starting with (1 = 1) lets each later clause begin with AND, whether or not any is
            // added. For example, m_Status "1" with ShowTazmin false yields (1 = 1) AND
            // (tblChkd.CheckStatus = '1' AND ...) AND tblChkd.DaryaftTypeCode <> 3.
            string FilterString = " (1 = 1) ";

            // A null or empty status matches rows whose trimmed CheckStatus is blank, '6' or '5'.
            // "1" and "0" each add their own clause, and any other value adds no status clause at
            // all.
            if (String.IsNullOrEmpty(m_Status))
                FilterString = FilterString + " AND (ISNULL(RTRIM(LTRIM(tblChkd.CheckStatus)), '') = '' OR ISNULL(RTRIM(LTRIM(tblChkd.CheckStatus)), '') = '6' OR ISNULL(RTRIM(LTRIM(tblChkd.CheckStatus)), '') = '5')";

            // ISNULL(OperKind, 120) = 120 also admits rows where OperKind is null.
            if (m_Status == "1") // موجودی
                FilterString = FilterString + " AND (tblChkd.CheckStatus = '1' AND (ISNULL(tblTransChkd.OperKind, 120) = 120 OR tblTransChkd.OperKind = 99))";

            if (m_Status == "0") // قبض خرج
                FilterString = FilterString + " AND (tblChkd.CheckStatus = '0'  AND (tblTransChkd.OperKind IS NULL OR tblTransChkd.OperKind = 125 OR tblTransChkd.OperKind = 99 OR tblTransChkd.OperKind = 119))";

            if (!ShowTazmin)
                FilterString = FilterString + " AND tblChkd.DaryaftTypeCode <> 3";

            return ChkdDAL.SelectAllByStatus(FilterString,GuCode,GCashId, null, null, DatabaseName);




        }

        public Guid InsertUpdate(ChkdModel Chkd, string DatabaseName = "")
        {


            return ChkdDAL.InsertorUpdate(Chkd.GChkdID, Chkd.CheckNo, Chkd.SarDate, Chkd.CheckPrice, Chkd.CheckFor, Chkd.CheckSubject, Chkd.DaryaftDate, Chkd.GOperID, Chkd.OperKind, Chkd.CheckStatus, Chkd.HesabNo, Chkd.BranchName, Chkd.GCashID, Chkd.GParID, Chkd.GDarJarID, Chkd.BackNumber, Chkd.DarJarDate, Chkd.GAccountId, Chkd.VosolDate, Chkd.GSubDetailId_Dar, Chkd.GSubDetailId_Par, Chkd.OwnerNationalId, Chkd.OwnerChkdType, Chkd.ChkdBabat, Chkd.OwnerMantaghe, Chkd.GCompanyID, Chkd.DaryaftTypeCode, Chkd.GSubDetailId5_Dar, Chkd.GSubDetailId6_Dar, Chkd.IsRegSayad, Chkd.SayadDate, Chkd.SayadPeygiriNo, Chkd.SayadDesc, null, null, DatabaseName);

        }
    }
}
