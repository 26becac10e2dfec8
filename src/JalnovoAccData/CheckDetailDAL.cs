/*
 * Tracks each leaf of a cheque book in tblCheckDetail and moves it between the statuses listed
 * below. Leaves are inserted with a running SerialId, filled in by Update, and sent back to an
 * earlier status when a pass, cancellation or payment is undone. ReturnToBaseStatus clears a leaf
 * fully, while the pass and cancellation undo methods restore the issued status that IssuedStatus
 * derives from the payment type. Most reads go through Fill, which adds the name of the detail
 * account in GSubDetailID and runs a further query per row for the leaf's bank account.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    // Leaves of the cheque books. CheckStatus: 0 blank, 1 issued, 2 passed, 3 cancelled, 4 used before, 5 cashed, 6 cash cheque, 10 guarantee cheque.
    public static class CheckDetailDAL
    {
        /// <summary>
        /// Maps each stored CheckStatus text to the display name that Fetch_CheckStatusName
        /// returns; the keys are the same text values the SQL writes, such as '0' and '10'.
        /// </summary>
        private static readonly Dictionary<string, string> StatusNames = new Dictionary<string, string>
        {
            { "0", "سفید" }, { "1", "صادر شده" }, { "2", "پاس شده" }, { "3", "باطل شده" }, { "4", "وصول قبلی" }, { "5", "نقد شده" }, { "6", "چک نقدی" }, { "10", "چک تضمینی" }
        };

        /// <summary>
        /// Shared start of the read queries. The LEFT JOIN keeps leaves whose GSubDetailID is null
        /// or missing from tblSubDetailGroup, giving them a null Par_SubDetailName. The trailing
        /// space lets callers append WHERE or ORDER BY directly.
        /// </summary>
        private const string SelectSql = "SELECT tblCheckDetail.*, s.SubDetailName AS Par_SubDetailName FROM tblCheckDetail LEFT JOIN tblSubDetailGroup s ON s.GSubDetailID = tblCheckDetail.GSubDetailID ";

        // The status an issued leaf had by its payment type.
        private const string IssuedStatus = "CASE PardakhtTypeCode WHEN 2 THEN '6' WHEN 3 THEN '10' ELSE '1' END";

        /// <summary>
        /// SET list that clears everything a use of the leaf wrote. GCheckId, CheckSerial,
        /// GAccountId, GPassID, GEbtalID, the pass detail IDs, SayadNo and NationalId are not in it
        /// and keep their values.
        /// </summary>
        private const string Blank = "CheckStatus = '0', CheckDate = NULL, CheckPrice = 0, CheckFor = NULL, CheckSubject = NULL, GSanadradID = NULL, GOperID = NULL, OperKind = 0, PardakhtTypeCode = 0, " +
            "GSubDetailID = NULL, GSubDetailID5 = NULL, GSubDetailID6 = NULL, GCurrencyTypeID = NULL, CurrencyRate = 0, CurrencyPrice = 0";

        public static Guid Insert(Guid GCheckId, int CheckSerial, Guid GAccountId, string CheckDate, double CheckPrice, string CheckFor, string CheckSubject, string CheckStatus, Guid GSanadradID, Guid GOperID,
            byte OperKind, Guid GPassID, Guid GEbtalID, Guid GCurrencyTypeID, decimal CurrencyRate, decimal CurrencyPrice, Guid GCompanyID, bool CreateManualy, string SayadNo, string NationalId,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GSerialId = Guid.NewGuid();
            // SerialId is computed in the same statement as one more than the table's largest, so
            // an empty table gives 1. The SELECT aggregates with no GROUP BY, so it yields exactly
            // one row even then. A null CheckStatus becomes '0', and PardakhtTypeCode always
            // starts at 0.
            DbHelper.Execute("INSERT INTO tblCheckDetail (GSerialId, SerialId, GCheckId, CheckSerial, GAccountId, CheckDate, CheckPrice, CheckFor, CheckSubject, CheckStatus, GSanadradID, GOperID, OperKind, " +
                "GPassID, GEbtalID, GCurrencyTypeID, CurrencyRate, CurrencyPrice, GCompanyID, CreateManualy, SayadNo, NationalId, PardakhtTypeCode) " +
                "SELECT @GSerialId, COALESCE(MAX(SerialId), 0) + 1, @GCheckId, @CheckSerial, @GAccountId, @CheckDate, @CheckPrice, @CheckFor, @CheckSubject, COALESCE(@CheckStatus, '0'), @GSanadradID, @GOperID, " +
                "@OperKind, @GPassID, @GEbtalID, @GCurrencyTypeID, @CurrencyRate, @CurrencyPrice, @GCompanyID, @CreateManualy, @SayadNo, @NationalId, 0 FROM tblCheckDetail",
                new
                {
                    GSerialId, GCheckId, CheckSerial, GAccountId, CheckDate, CheckPrice, CheckFor, CheckSubject, CheckStatus, GSanadradID, GOperID, OperKind, GPassID, GEbtalID, GCurrencyTypeID,
                    CurrencyRate, CurrencyPrice, GCompanyID, CreateManualy, SayadNo, NationalId
                }, SqlCon, SqlTran, DatabaseName);
            return GSerialId;
        }

        public static void Update(Guid GSerialId, Guid GCheckId, int CheckSerial, Guid GAccountId, string CheckDate, double CheckPrice, string CheckFor, string CheckSubject, string CheckStatus, Guid GSanadradID,
            Guid GOperID, byte OperKind, Guid GPassID, Guid GEbtalID, Guid GCurrencyTypeID, decimal CurrencyPrice, decimal CurrencyRate, int PardakhtTypeCode, Guid GSubDetailID, Guid GSubDetailID5,
            Guid GSubDetailID6, Guid GPassSubDetailID5, Guid GPassSubDetailID6, string SayadNo, string NationalId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Overwrites every editable column of the leaf with this GSerialId, including status,
            // payment type and pass detail IDs; SerialId, GCompanyID and CreateManualy are not
            // touched.
            DbHelper.Execute("UPDATE tblCheckDetail SET GCheckId = @GCheckId, CheckSerial = @CheckSerial, GAccountId = @GAccountId, CheckDate = @CheckDate, CheckPrice = @CheckPrice, CheckFor = @CheckFor, " +
                "CheckSubject = @CheckSubject, CheckStatus = @CheckStatus, GSanadradID = @GSanadradID, GOperID = @GOperID, OperKind = @OperKind, GPassID = @GPassID, GEbtalID = @GEbtalID, " +
                "GCurrencyTypeID = @GCurrencyTypeID, CurrencyPrice = @CurrencyPrice, CurrencyRate = @CurrencyRate, PardakhtTypeCode = @PardakhtTypeCode, GSubDetailID = @GSubDetailID, " +
                "GSubDetailID5 = @GSubDetailID5, GSubDetailID6 = @GSubDetailID6, GPassSubDetailID5 = @GPassSubDetailID5, GPassSubDetailID6 = @GPassSubDetailID6, SayadNo = @SayadNo, NationalId = @NationalId " +
                "WHERE GSerialId = @GSerialId",
                new
                {
                    GSerialId, GCheckId, CheckSerial, GAccountId, CheckDate, CheckPrice, CheckFor, CheckSubject, CheckStatus, GSanadradID, GOperID, OperKind, GPassID, GEbtalID, GCurrencyTypeID,
                    CurrencyPrice, CurrencyRate, PardakhtTypeCode, GSubDetailID, GSubDetailID5, GSubDetailID6, GPassSubDetailID5, GPassSubDetailID6, SayadNo, NationalId
                }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Update_PardakhtId(Guid GPardakhtID, Guid OldGPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Moves every leaf attached to one operation ID onto another, whatever its OperKind,
            // so all leaves of the old payment follow it together.
            DbHelper.Execute("UPDATE tblCheckDetail SET GOperID = @GPardakhtID WHERE GOperID = @OldGPardakhtID", new { GPardakhtID, OldGPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCheckDetail WHERE GSerialId = @GSerialId", new { GSerialId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByCheckID(Guid GCheckId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCheckDetail WHERE GCheckId = @GCheckId", new { GCheckId }, SqlCon, SqlTran, DatabaseName);
        }

        public static CheckDetailModel Select(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            List<CheckDetailModel> Lst = Fill(SelectSql + "WHERE tblCheckDetail.GSerialId = @GSerialId", new { GSerialId }, SqlCon, SqlTran, DatabaseName);
            // An unknown ID makes Fill return an empty list, which becomes null here; otherwise
            // the first row is returned.
            return Lst.Count == 0 ? null : Lst[0];
        }

        public static List<CheckDetailModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Fill(SelectSql + "ORDER BY tblCheckDetail.CheckSerial", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CheckDetailModel> SelectAll(byte OperKind, Guid GOperID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Fill(SelectSql + "WHERE tblCheckDetail.OperKind = @OperKind AND tblCheckDetail.GOperID = @GOperID ORDER BY tblCheckDetail.CheckSerial", new { OperKind, GOperID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CheckDetailModel> SelectByPardakhtID(Guid GPardakhtID, byte OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Same query as SelectAll(OperKind, GOperID), with the arguments put into that
            // method's order.
            return SelectAll(OperKind, GPardakhtID, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CheckDetailModel> SelectAllByCheckID(Guid GCheckId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Fill(SelectSql + "WHERE tblCheckDetail.GCheckId = @GCheckId ORDER BY tblCheckDetail.CheckSerial", new { GCheckId }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CheckDetailModel> SelectByPassID(Guid GPassID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Fill(SelectSql + "WHERE tblCheckDetail.GPassID = @GPassID ORDER BY tblCheckDetail.CheckSerial", new { GPassID }, SqlCon, SqlTran, DatabaseName);
        }

        public static bool IsDuplicate(int CheckSerial, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Looks for CheckSerial across the whole table, not only within one book.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCheckDetail WHERE CheckSerial = @CheckSerial", new { CheckSerial }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        public static string Fetch_CheckStatusName(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            string CheckStatus = Convert.ToString(DbHelper.Scalar("SELECT CheckStatus FROM tblCheckDetail WHERE GSerialId = @GSerialId", new { GSerialId }, SqlCon, SqlTran, DatabaseName));
            // A missing row gives a null scalar, which Convert.ToString turns into an empty
            // string. That, and any status not in StatusNames, returns an empty name.
            return StatusNames.TryGetValue(CheckStatus, out string Name) ? Name : "";
        }

        // A leaf taken out of its payment becomes blank again.
        public static void ReturnToBaseStatus(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Applies Blank to one leaf: its status returns to '0' and all payment data is
            // cleared, while its book, serial and account stay.
            DbHelper.Execute("UPDATE tblCheckDetail SET " + Blank + " WHERE GSerialId = @GSerialId", new { GSerialId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void FreeCheck(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Resets only the status and the cancellation link; unlike ReturnToBaseStatus, the
            // price, date and payment data stay on the row.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = '0', GEbtalID = NULL WHERE GSerialId = @GSerialId", new { GSerialId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void EbtalCheck(Guid GSerialId, string CheckStatus, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Writes the caller's status text as is; it is not compared against StatusNames.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = @CheckStatus WHERE GSerialId = @GSerialId", new { GSerialId, CheckStatus }, SqlCon, SqlTran, DatabaseName);
        }

        public static void PrevVosol(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Marks one leaf '4' whatever its current status, whereas FirstCheck changes only
            // blank leaves.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = '4' WHERE GSerialId = @GSerialId", new { GSerialId }, SqlCon, SqlTran, DatabaseName);
        }

        // The given leaf is the first one in use: the blank leaves before it in its book were used before.
        public static void FirstCheck(CheckDetailModel CheckDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Uses GCheckId and CheckSerial from the model. For example, first use of leaf 105 in
            // a book whose leaves 101 to 104 are blank sets those four to '4'. Any of them already
            // issued or cancelled keep their status, and leaves after 105 are untouched.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = '4' WHERE GCheckId = @GCheckId AND CheckSerial < @CheckSerial AND CheckStatus = '0'", CheckDetail, SqlCon, SqlTran, DatabaseName);
        }

        public static void ChkpPass(Guid GPassID, Guid GSerialId, Guid GPassSubDetailID5, Guid GPassSubDetailID6, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Sets status '2' and records the pass operation and its detail IDs; the undo methods
            // below find the leaf again by this GPassID.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = '2', GPassID = @GPassID, GPassSubDetailID5 = @GPassSubDetailID5, GPassSubDetailID6 = @GPassSubDetailID6 WHERE GSerialId = @GSerialId",
                new { GPassID, GSerialId, GPassSubDetailID5, GPassSubDetailID6 }, SqlCon, SqlTran, DatabaseName);
        }

        public static void ReturnBaseFromChkpPass(Guid GPassID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Undoes a pass for every leaf with this GPassID, restoring the status through
            // IssuedStatus, but keeps GPassSubDetailID5 and 6.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = " + IssuedStatus + ", GPassID = NULL WHERE GPassID = @GPassID", new { GPassID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void ReturnBaseFromChkpPassWhenDelete(Guid GPassID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Like ReturnBaseFromChkpPass, but also clears the two pass detail IDs, so nothing
            // from the pass remains on the leaf.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = " + IssuedStatus + ", GPassID = NULL, GPassSubDetailID5 = NULL, GPassSubDetailID6 = NULL WHERE GPassID = @GPassID",
                new { GPassID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void ReturnEbtalChkp(Guid GEbtalID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every leaf cancelled under this GEbtalID returns to its issued status and loses the
            // link; for example, a leaf with payment type 3 becomes '10' again.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckStatus = " + IssuedStatus + ", GEbtalID = NULL WHERE GEbtalID = @GEbtalID", new { GEbtalID }, SqlCon, SqlTran, DatabaseName);
        }

        // A leaf written to cash the bank's money into a cash box.
        public static void VosuleCheckForVariz(CheckDetailModel CheckDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Writes CheckPrice, CheckFor, CheckSubject, CheckDate, CheckStatus and OperKind from
            // the model; GOperID and the other references keep their values.
            DbHelper.Execute("UPDATE tblCheckDetail SET CheckPrice = @CheckPrice, CheckFor = @CheckFor, CheckSubject = @CheckSubject, CheckDate = @CheckDate, CheckStatus = @CheckStatus, OperKind = @OperKind " +
                "WHERE GSerialId = @GSerialId", CheckDetail, SqlCon, SqlTran, DatabaseName);
        }

        public static void ReturnVosuleCheckForVariz(Guid GSerialId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Undoing such a leaf clears it completely, exactly as ReturnToBaseStatus does.
            ReturnToBaseStatus(GSerialId, SqlCon, SqlTran, DatabaseName);
        }

        // Each leaf with its bank account and the account of cheques payable.
        private static List<CheckDetailModel> Fill(string Sql, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            List<CheckDetailModel> Lst = DbHelper.Select<CheckDetailModel>(Sql, Args, SqlCon, SqlTran, DatabaseName);
            foreach (CheckDetailModel CheckDetail in Lst)
            {
                // Runs one AccountNoDAL query per leaf on the same connection and transaction. An
                // unknown GAccountId yields an empty AccountNoModel instead of null, so AccountNo
                // is never null, and GAccID takes whatever that empty model holds.
                CheckDetail.AccountNo = AccountNoDAL.Select(CheckDetail.GAccountId, SqlCon, SqlTran, DatabaseName) ?? new AccountNoModel();
                CheckDetail.GAccID = CheckDetail.AccountNo.GAccID;
            }
            return Lst;
        }

        public static List<CheckDetailModel> SelectAllByChkps(string strLstId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstId goes into the IN list as raw SQL text and must be a valid ID list. This
            // read skips Fill, so AccountNo, GAccID and Par_SubDetailName are not filled in.
            return DbHelper.Select<CheckDetailModel>("SELECT * FROM tblCheckDetail WHERE GSerialId IN (" + strLstId + ") ORDER BY CheckSerial", null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<CheckDetailModel> LstCheckDetail, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Builds an IN filter from each leaf's GSerialId and passes it to CopyToOtherDB with
            // the table, key column and destination connection string.
            DbHelper.CopyToOtherDB("tblCheckDetail", "GSerialId", "GSerialId IN (" + DbHelper.InList(LstCheckDetail.Select(m => m.GSerialId)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
