/*
 * Reads and writes cheque rows in tblChkd and their per-operation history in tblTransChkd, sending
 * every statement through DbHelper with the caller's optional connection, transaction and database
 * name. Saving goes through an update-then-insert upsert, a full-row Update, or narrow UPDATEs of
 * status, dates, SarDate and cash box. Deletes always clear tblTransChkd rows before the tblChkd
 * rows they refer to. Most list reads build on two shared SELECT prefixes: one pairs each cheque
 * with its last history row, the other with the history row of a chosen operation. Every list
 * built on those prefixes passes through Fill, which attaches a cash-box model and an account
 * model to each item.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class ChkdDAL
    {
        /// <summary>
        /// Shared column list: every tblChkd column plus two sub-detail names read through the
        /// joins in Names. It ends in ", ", so each prefix must add more columns before its FROM.
        /// </summary>
        private const string Columns = "SELECT tblChkd.*, d.SubDetailName AS SubDetailName_Dar, p.SubDetailName AS SubDetailName_Par, ";
        /// <summary>
        /// LEFT JOINs keep a cheque whose GSubDetailId_Dar or GSubDetailId_Par matches no
        /// tblSubDetailGroup row; that name then comes back NULL. The trailing space lets callers
        /// append "WHERE ..." directly.
        /// </summary>
        private const string Names = " LEFT JOIN tblSubDetailGroup d ON d.GSubDetailID = tblChkd.GSubDetailId_Dar LEFT JOIN tblSubDetailGroup p ON p.GSubDetailID = tblChkd.GSubDetailId_Par ";

        // RowId is the row the cheque's next operation takes; MaxRowId its last row.
        private const string WithLastRow = Columns + "COALESCE(tblTransChkd.RowId, 0) AS MaxRowId, COALESCE(tblTransChkd.RowId, 0) + 1 AS RowId FROM tblChkd " +
            "LEFT JOIN tblTransChkd ON tblTransChkd.GChkdID = tblChkd.GChkdID AND tblTransChkd.RowId = (SELECT MAX(t.RowId) FROM tblTransChkd t WHERE t.GChkdID = tblChkd.GChkdID)" + Names;

        // RowId is the cheque's row in the given operation.
        private const string WithOperRow = Columns + "tblTransChkd.RowId AS RowId, (SELECT MAX(t.RowId) FROM tblTransChkd t WHERE t.GChkdID = tblChkd.GChkdID) AS MaxRowId FROM tblChkd " +
            "JOIN tblTransChkd ON tblTransChkd.GChkdID = tblChkd.GChkdID" + Names;

        /// <summary>
        /// Upsert by GChkdID: the UPDATE runs first, and the INSERT runs only when the UPDATE
        /// returns 0. The id actually used is returned. Null CheckStatus, DarJarDate and VosolDate
        /// are stored as ''. Only the INSERT sets ChkdID and OrginalSarDate, which it copies from
        /// SarDate, so a later update never moves either.
        /// </summary>
        public static Guid InsertorUpdate(Guid GChkdID, string CheckNo, string SarDate, decimal CheckPrice, string CheckFor, string CheckSubject, string DaryaftDate, Guid GOperID, byte OperKind, string CheckStatus,
            string HesabNo, string BranchName, Guid GCashID, Guid GParID, Guid GDarJarID, string BackNumber, string DarJarDate, Guid GAccountId, string VosolDate, Guid GSubDetailId_Dar, Guid GSubDetailId_Par,
            string OwnerNationalId, byte OwnerChkdType, string ChkdBabat, byte OwnerMantaghe, Guid GCompanyID, int DaryaftTypeCode, Guid GSubDetailId5_Dar, Guid GSubDetailId6_Dar,
            bool IsRegSayad, string SayadDate, string SayadPeygiriNo, string SayadDesc, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is settled once, inside the parameter object. The UPDATE, the INSERT and the
            // return value therefore share it. An empty GChkdID becomes a new Guid, which no row
            // can match yet, so it always ends in an INSERT.
            var args = new
            {
                GChkdID = GChkdID == Guid.Empty ? Guid.NewGuid() : GChkdID, CheckNo, SarDate, CheckPrice, CheckFor, CheckSubject, DaryaftDate, GOperID, OperKind, CheckStatus, HesabNo, BranchName, GCashID, GParID,
                GDarJarID, BackNumber, DarJarDate, GAccountId, VosolDate, GSubDetailId_Dar, GSubDetailId_Par, OwnerNationalId, OwnerChkdType, ChkdBabat, OwnerMantaghe, GCompanyID, DaryaftTypeCode,
                GSubDetailId5_Dar, GSubDetailId6_Dar, IsRegSayad, SayadDate, SayadPeygiriNo, SayadDesc
            };
            string Set = "CheckNo = @CheckNo, SarDate = @SarDate, CheckPrice = @CheckPrice, CheckFor = @CheckFor, CheckSubject = @CheckSubject, DaryaftDate = @DaryaftDate, GOperID = @GOperID, OperKind = @OperKind, " +
                "CheckStatus = COALESCE(@CheckStatus, ''), HesabNo = @HesabNo, BranchName = @BranchName, GCashID = @GCashID, GParID = @GParID, GDarJarID = @GDarJarID, BackNumber = @BackNumber, DarJarDate = COALESCE(@DarJarDate, ''), " +
                "GAccountId = @GAccountId, VosolDate = COALESCE(@VosolDate, ''), GSubDetailId_Dar = @GSubDetailId_Dar, GSubDetailId_Par = @GSubDetailId_Par, OwnerNationalId = @OwnerNationalId, OwnerChkdType = @OwnerChkdType, " +
                "ChkdBabat = @ChkdBabat, OwnerMantaghe = @OwnerMantaghe, GCompanyID = @GCompanyID, DaryaftTypeCode = @DaryaftTypeCode, GSubDetailId5_Dar = @GSubDetailId5_Dar, GSubDetailId6_Dar = @GSubDetailId6_Dar, " +
                "IsRegSayad = @IsRegSayad, SayadDate = @SayadDate, SayadPeygiriNo = @SayadPeygiriNo, SayadDesc = @SayadDesc";
            // The INSERT ... SELECT over tblChkd uses MAX, an aggregate, so it yields exactly one
            // row even on an empty table. ChkdID is then COALESCE(MAX, 0) + 1. For example, a
            // current maximum of 41 gives 42, and an empty table gives 1.
            if (DbHelper.Execute("UPDATE tblChkd SET " + Set + " WHERE GChkdID = @GChkdID", args, SqlCon, SqlTran, DatabaseName) == 0)
                DbHelper.Execute("INSERT INTO tblChkd (GChkdID, ChkdID, CheckNo, SarDate, OrginalSarDate, CheckPrice, CheckFor, CheckSubject, DaryaftDate, GOperID, OperKind, CheckStatus, HesabNo, BranchName, GCashID, GParID, " +
                    "GDarJarID, BackNumber, DarJarDate, GAccountId, VosolDate, GSubDetailId_Dar, GSubDetailId_Par, OwnerNationalId, OwnerChkdType, ChkdBabat, OwnerMantaghe, GCompanyID, DaryaftTypeCode, " +
                    "GSubDetailId5_Dar, GSubDetailId6_Dar, IsRegSayad, SayadDate, SayadPeygiriNo, SayadDesc) " +
                    "SELECT @GChkdID, COALESCE(MAX(ChkdID), 0) + 1, @CheckNo, @SarDate, @SarDate, @CheckPrice, @CheckFor, @CheckSubject, @DaryaftDate, @GOperID, @OperKind, COALESCE(@CheckStatus, ''), @HesabNo, @BranchName, @GCashID, @GParID, " +
                    "@GDarJarID, @BackNumber, COALESCE(@DarJarDate, ''), @GAccountId, COALESCE(@VosolDate, ''), @GSubDetailId_Dar, @GSubDetailId_Par, @OwnerNationalId, @OwnerChkdType, @ChkdBabat, @OwnerMantaghe, @GCompanyID, @DaryaftTypeCode, " +
                    "@GSubDetailId5_Dar, @GSubDetailId6_Dar, @IsRegSayad, @SayadDate, @SayadPeygiriNo, @SayadDesc FROM tblChkd", args, SqlCon, SqlTran, DatabaseName);
            return args.GChkdID;
        }

        /// <summary>
        /// Overwrites an existing cheque by GChkdID and never inserts. It leaves GCompanyID,
        /// ChkdID, OrginalSarDate and the IsRegSayad and Sayad columns as they are. Null
        /// CheckStatus, DarJarDate and VosolDate are stored as '', as in InsertorUpdate.
        /// </summary>
        public static void Update(Guid GChkdID, string CheckNo, string SarDate, decimal CheckPrice, string CheckFor, string CheckSubject, string DaryaftDate, Guid GOperID, byte OperKind, string CheckStatus,
            string HesabNo, string BranchName, Guid GCashID, Guid GParID, Guid GDarJarID, string BackNumber, string DarJarDate, Guid GAccountId, string VosolDate, Guid GSubDetailId_Dar,
            string OwnerNationalId, byte OwnerChkdType, string ChkdBabat, byte OwnerMantaghe, Guid GSubDetailId_Par, int DaryaftTypeCode, Guid GSubDetailId5_Dar, Guid GSubDetailId6_Dar,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblChkd SET CheckNo = @CheckNo, SarDate = @SarDate, CheckPrice = @CheckPrice, CheckFor = @CheckFor, CheckSubject = @CheckSubject, DaryaftDate = @DaryaftDate, GOperID = @GOperID, " +
                "OperKind = @OperKind, CheckStatus = COALESCE(@CheckStatus, ''), HesabNo = @HesabNo, BranchName = @BranchName, GCashID = @GCashID, GParID = @GParID, GDarJarID = @GDarJarID, BackNumber = @BackNumber, " +
                "DarJarDate = COALESCE(@DarJarDate, ''), GAccountId = @GAccountId, VosolDate = COALESCE(@VosolDate, ''), GSubDetailId_Dar = @GSubDetailId_Dar, OwnerNationalId = @OwnerNationalId, OwnerChkdType = @OwnerChkdType, " +
                "ChkdBabat = @ChkdBabat, OwnerMantaghe = @OwnerMantaghe, GSubDetailId_Par = @GSubDetailId_Par, DaryaftTypeCode = @DaryaftTypeCode, GSubDetailId5_Dar = @GSubDetailId5_Dar, " +
                "GSubDetailId6_Dar = @GSubDetailId6_Dar WHERE GChkdID = @GChkdID",
                new
                {
                    GChkdID, CheckNo, SarDate, CheckPrice, CheckFor, CheckSubject, DaryaftDate, GOperID, OperKind, CheckStatus, HesabNo, BranchName, GCashID, GParID, GDarJarID, BackNumber, DarJarDate,
                    GAccountId, VosolDate, GSubDetailId_Dar, OwnerNationalId, OwnerChkdType, ChkdBabat, OwnerMantaghe, GSubDetailId_Par, DaryaftTypeCode, GSubDetailId5_Dar, GSubDetailId6_Dar
                }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// History rows go first and the cheque second, so no tblTransChkd row is left pointing at
        /// a removed cheque. Both statements receive the same SqlCon and SqlTran.
        /// </summary>
        public static void Delete(Guid GChkdID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTransChkd WHERE GChkdID = @GChkdID", new { GChkdID }, SqlCon, SqlTran, DatabaseName);
            DbHelper.Execute("DELETE FROM tblChkd WHERE GChkdID = @GChkdID", new { GChkdID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByOperID(Guid GOperID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The subquery finds history rows through tblChkd.GOperID, so it only works while the
            // cheques still exist. That is why this DELETE must run before the one on tblChkd.
            DbHelper.Execute("DELETE FROM tblTransChkd WHERE GChkdID IN (SELECT GChkdID FROM tblChkd WHERE GOperID = @GOperID)", new { GOperID }, SqlCon, SqlTran, DatabaseName);
            DbHelper.Execute("DELETE FROM tblChkd WHERE GOperID = @GOperID", new { GOperID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ChkdModel> SelectByOperID(Guid GOperID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // WithLastRow gives each cheque MaxRowId equal to its highest history RowId, and RowId
            // one above that. For example, a last row of 3 gives MaxRowId 3 and RowId 4. A cheque
            // with no history gives 0 and 1.
            return Fill(DbHelper.Select<ChkdModel>(WithLastRow + "WHERE tblChkd.GOperID = @GOperID ORDER BY tblChkd.ChkdID", new { GOperID }, SqlCon, SqlTran, DatabaseName), SqlCon, SqlTran, DatabaseName);
        }

        public static List<ChkdModel> SelectAllByStatus(string FilterString, Guid GuCode, Guid GCashId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // FilterString is spliced as SQL text right after WHERE. It must be a complete
            // condition over the joined columns, and it cannot be empty.
            string Sql = WithLastRow + "WHERE " + FilterString;
            // An empty GCashId means any cash box. Otherwise the cash-box condition is ANDed onto
            // FilterString. @GCashId is passed in both cases.
            if (GCashId != Guid.Empty)
                Sql += " AND tblChkd.GCashID = @GCashId";
            return Fill(DbHelper.Select<ChkdModel>(Sql + " ORDER BY tblChkd.SarDate, tblChkd.ChkdID", new { GCashId }, SqlCon, SqlTran, DatabaseName), SqlCon, SqlTran, DatabaseName);
        }

        public static List<ChkdModel> SelectAllByTransChkdMasterId(Guid GTransChkdMasterId, byte OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // WithOperRow's inner JOIN gives RowId as the cheque's row in this master's history. A
            // cheque appears once per matching history row. An OperKind of 0 switches the kind
            // filter off, so rows of every kind match.
            return Fill(DbHelper.Select<ChkdModel>(WithOperRow + "WHERE tblTransChkd.GTransChkdMasterId = @GTransChkdMasterId AND (@OperKind = 0 OR tblTransChkd.OperKind = @OperKind) ORDER BY tblChkd.ChkdID",
                new { GTransChkdMasterId, OperKind }, SqlCon, SqlTran, DatabaseName), SqlCon, SqlTran, DatabaseName);
        }

        public static List<ChkdModel> SelectAll_Kharj(byte OperKind, Guid GParID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Matches history rows whose GOperId equals the GParID argument, not tblChkd.GOperID.
            // OperKind must match exactly, so 0 here matches only rows stored with OperKind 0.
            return Fill(DbHelper.Select<ChkdModel>(WithOperRow + "WHERE tblTransChkd.GOperId = @GParID AND tblTransChkd.OperKind = @OperKind ORDER BY tblChkd.ChkdID",
                new { OperKind, GParID }, SqlCon, SqlTran, DatabaseName), SqlCon, SqlTran, DatabaseName);
        }

        public static bool SelectByCash(Guid GCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // True when at least one cheque uses the cash box. The COUNT goes through
            // Convert.ToInt32 before the comparison.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblChkd WHERE GCashID = @GCashID", new { GCashID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // Status 6: protested through the bank, 5: protested through the customer.
        public static bool HaveVakhastBefore(Guid GChkdID, string Date, int RowId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only history rows before RowId count, and only those with TransDate on or before
            // Date. For RowId 4, rows 1 to 3 are checked, and a status '5' on row 4 itself is
            // ignored.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblTransChkd WHERE GChkdID = @GChkdID AND RowId < @RowId AND TransDate <= @Date AND CheckStatus IN ('5', '6')",
                new { GChkdID, Date, RowId }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        public static string GetFirstVakhastFromBank(ChkdModel Chkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Earliest TransDate carrying status '6', or '' when there is none.
            return FirstDateWithStatus(Chkd.GChkdID, "6", SqlCon, SqlTran, DatabaseName);
        }

        public static string GetFirstVakhastFromCustomer(ChkdModel Chkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Earliest TransDate carrying status '5', or '' when there is none.
            return FirstDateWithStatus(Chkd.GChkdID, "5", SqlCon, SqlTran, DatabaseName);
        }

        private static string FirstDateWithStatus(Guid GChkdID, string CheckStatus, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // MIN over no rows is NULL. Whether Scalar hands back null or DBNull, Convert.ToString
            // yields an empty string, so callers get '' rather than null.
            return Convert.ToString(DbHelper.Scalar("SELECT MIN(TransDate) FROM tblTransChkd WHERE GChkdID = @GChkdID AND CheckStatus = @CheckStatus",
                new { GChkdID, CheckStatus }, SqlCon, SqlTran, DatabaseName));
        }

        public static void ReturnToBaseStatus(ChkdModel Chkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Writes whatever Chkd.CheckStatus holds, storing null as '', and clears GParID. Every
            // other column is untouched.
            DbHelper.Execute("UPDATE tblChkd SET CheckStatus = COALESCE(@CheckStatus, ''), GParID = NULL WHERE GChkdID = @GChkdID", new { Chkd.GChkdID, Chkd.CheckStatus }, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateStatus(List<ChkdModel> LstChkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Runs one UPDATE per cheque in list order; an empty list writes nothing. GAccountId
            // comes from the attached AccountNo model when present, so for cheques loaded through
            // Fill, whose AccountNo is never null, the model's id is the one stored. Null dates
            // are stored as ''.
            foreach (ChkdModel Chkd in LstChkd)
                DbHelper.Execute("UPDATE tblChkd SET CheckStatus = COALESCE(@CheckStatus, ''), GAccountId = @GAccountId, VakhastFromBankDate = COALESCE(@VakhastFromBankDate, ''), VakhastFromCustomerDate = COALESCE(@VakhastFromCustomerDate, ''), " +
                    "NaghdDate = COALESCE(@NaghdDate, ''), ReturnToCustomerDate = COALESCE(@ReturnToCustomerDate, ''), DarJarDate = COALESCE(@DarJarDate, ''), VosolDate = COALESCE(@VosolDate, '') WHERE GChkdID = @GChkdID",
                    new
                    {
                        Chkd.GChkdID, Chkd.CheckStatus, GAccountId = Chkd.AccountNo != null ? Chkd.AccountNo.GAccountId : Chkd.GAccountId, Chkd.VakhastFromBankDate, Chkd.VakhastFromCustomerDate,
                        Chkd.NaghdDate, Chkd.ReturnToCustomerDate, Chkd.DarJarDate, Chkd.VosolDate
                    }, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateSarDate(List<ChkdModel> LstChkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The whole model is the parameter object, but only SarDate and GChkdID are used.
            // OrginalSarDate keeps the date set at insert.
            foreach (ChkdModel Chkd in LstChkd)
                DbHelper.Execute("UPDATE tblChkd SET SarDate = @SarDate WHERE GChkdID = @GChkdID", Chkd, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateCashDate(List<ChkdModel> LstChkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Moves each cheque to its model's GCashID and stores CashDate and LockDate, with null
            // stored as ''.
            foreach (ChkdModel Chkd in LstChkd)
                DbHelper.Execute("UPDATE tblChkd SET GCashID = @GCashID, CashDate = COALESCE(@CashDate, ''), LockDate = COALESCE(@LockDate, '') WHERE GChkdID = @GChkdID", Chkd, SqlCon, SqlTran, DatabaseName);
        }

        // Each cheque with its cash box and its bank account.
        private static List<ChkdModel> Fill(List<ChkdModel> LstChkd, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Makes two lookups per cheque on the caller's connection and transaction. When a
            // lookup returns null, an empty model is attached instead, so afterwards Cash and
            // AccountNo are never null. The list is changed in place and returned.
            foreach (ChkdModel Chkd in LstChkd)
            {
                Chkd.Cash = CashDAL.Select(Chkd.GCashID, SqlCon, SqlTran, DatabaseName) ?? new CashModel();
                Chkd.AccountNo = AccountNoDAL.Select(Chkd.GAccountId, SqlCon, SqlTran, DatabaseName) ?? new AccountNoModel();
            }
            return LstChkd;
        }

        public static List<ChkdModel> SelectAllByChkds(string strLstId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstId is spliced into IN (...) as text and must already be a valid list. This
            // read uses plain SELECT * and skips Fill, so it carries no sub-detail names, no RowId
            // or MaxRowId, and no Cash or AccountNo.
            return DbHelper.Select<ChkdModel>("SELECT * FROM tblChkd WHERE GChkdID IN (" + strLstId + ") ORDER BY ChkdID", null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<ChkdModel> LstChkd, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Only the GChkdID values of LstChkd are passed. CopyToOtherDB receives the table, its
            // key column and an IN filter built by DbHelper.InList.
            DbHelper.CopyToOtherDB("tblChkd", "GChkdID", "GChkdID IN (" + DbHelper.InList(LstChkd.Select(m => m.GChkdID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
