/*
 * Keeps the chart of accounts in tblCoding through DbHelper, and copies chosen rows of it, of
 * tblCoding2DetailGroup and of the user tables into another database. Both insert paths share
 * Columns and Values, and both update paths share SetColumns, so neither AccID nor ParentID is
 * ever taken from the caller; SQL works both out. UpdateAccCodeByParent walks the tree through
 * GParentID. InsertUpdate and DeleteNotOffline sort rows by the Offline flag.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;
using UserAccessModel;

namespace JalnovoAccData
{
    public static class AccountCodeData
    {
        /// <summary>
        /// The 17 names pair one to one with Values; adding a column means adding its value at the
        /// same position and a same-named property to every argument object.
        /// </summary>
        private const string Columns = "GAccID, AccID, AccCode, AccName, Credit, TempKind, CredKind, AccKind, GParentID, ParentID, AccLevel, Status, GCompanyID, TaraznameId, UseBabat, UseMaliat, Offline";
        private const string Values = "@GAccID, (SELECT COALESCE(MAX(AccID), 0) + 1 FROM tblCoding), @AccCode, @AccName, @Credit, @TempKind, @CredKind, @AccKind, @GParentID, " +
            "(SELECT p.AccID FROM tblCoding p WHERE p.GAccID = @GParentID), @AccLevel, @Status, @GCompanyID, @TaraznameId, @UseBabat, @UseMaliat, @Offline";
        /// <summary>
        /// AccID, GCompanyID and Offline are left out, so Update keeps them; InsertUpdate appends
        /// the last two itself.
        /// </summary>
        private const string SetColumns = "AccCode = @AccCode, AccName = @AccName, Credit = @Credit, TempKind = @TempKind, CredKind = @CredKind, AccKind = @AccKind, GParentID = @GParentID, " +
            "ParentID = (SELECT p.AccID FROM tblCoding p WHERE p.GAccID = @GParentID), AccLevel = @AccLevel, Status = @Status, TaraznameId = @TaraznameId, UseBabat = @UseBabat, UseMaliat = @UseMaliat";

        // Accounts registered here are kept "offline"; those taken in by InsertUpdate are not, and DeleteNotOffline removes them.
        public static Guid Insert(string AccCode, string AccName, decimal Credit, byte TempKind, byte CredKind, byte AccKind, Guid GParentID, int AccLevel, bool Status, Guid GCompanyID,
            int TaraznameId, bool UseBabat, bool UseMaliat, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GAccID = Guid.NewGuid();
            // Offline = true fills the last column; every @name in Values must have a property
            // here.
            DbHelper.Execute("INSERT INTO tblCoding (" + Columns + ") SELECT " + Values,
                new { GAccID, AccCode, AccName, Credit, TempKind, CredKind, AccKind, GParentID, AccLevel, Status, GCompanyID, TaraznameId, UseBabat, UseMaliat, Offline = true },
                SqlCon, SqlTran, DatabaseName);
            return GAccID;
        }

        public static void Update(Guid GAccID, string AccCode, string AccName, decimal Credit, byte TempKind, byte CredKind, byte AccKind, Guid GParentID, int AccLevel, bool Status,
            int TaraznameId, bool UseBabat, bool UseMaliat, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only this row changes; child codes stay as they were until UpdateAccCodeByParent is
            // run.
            DbHelper.Execute("UPDATE tblCoding SET " + SetColumns + " WHERE GAccID = @GAccID",
                new { GAccID, AccCode, AccName, Credit, TempKind, CredKind, AccKind, GParentID, AccLevel, Status, TaraznameId, UseBabat, UseMaliat }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GAccID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Rows whose GParentID points here are not touched by this statement.
            DbHelper.Execute("DELETE FROM tblCoding WHERE GAccID = @GAccID", new { GAccID }, SqlCon, SqlTran, DatabaseName);
        }

        public static AccountCodeModel Select(Guid GAccID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<AccountCodeModel>("SELECT * FROM tblCoding WHERE GAccID = @GAccID", new { GAccID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<AccountCodeView> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<AccountCodeView>("SELECT * FROM tblCoding ORDER BY AccCode", null, SqlCon, SqlTran, DatabaseName);
        }

        // معین: the third level (گروه، کل، معین)
        public static List<AccountCodeView> SelectAllMoinCode(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<AccountCodeView>("SELECT * FROM tblCoding WHERE AccLevel = 3 ORDER BY AccCode", null, SqlCon, SqlTran, DatabaseName);
        }

        public static AccountCodeView SelectByCode(string AccCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<AccountCodeView>("SELECT * FROM tblCoding WHERE AccCode = @AccCode", new { AccCode }, SqlCon, SqlTran, DatabaseName);
        }

        // Gives every account under item the code of item in place of its old prefix, level by level.
        public static void UpdateAccCodeByParent(AccountCodeView item, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Children are found by GParentID, one query per level.
            List<AccountCodeView> children = DbHelper.Select<AccountCodeView>("SELECT * FROM tblCoding WHERE GParentID = @GAccID", new { item.GAccID }, SqlCon, SqlTran, DatabaseName);
            foreach (AccountCodeView child in children)
            {
                // The cut is the length of item's current code. With item now "15" and child
                // "1103", the child becomes "15" + "03" = "1503". Math.Min stops a child shorter
                // than the parent code from throwing, turning "1" into "15".
                child.AccCode = item.AccCode + child.AccCode.Substring(Math.Min(item.AccCode.Length, child.AccCode.Length));
                DbHelper.Execute("UPDATE tblCoding SET AccCode = @AccCode WHERE GAccID = @GAccID", new { child.AccCode, child.GAccID }, SqlCon, SqlTran, DatabaseName);
                // Recursing after the write, with the child's new code, gives grandchildren the
                // new prefix: "110301" under "1503" becomes "150301".
                UpdateAccCodeByParent(child, SqlCon, SqlTran, DatabaseName);
            }
        }

        public static void InsertUpdate(List<AccountCodeView> LstAccountCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            foreach (AccountCodeView a in LstAccountCode)
            {
                // The caller's AccID is not among these, so an updated row keeps its AccID and an
                // inserted one gets the next number.
                var args = new { a.GAccID, a.AccCode, a.AccName, a.Credit, a.TempKind, a.CredKind, a.AccKind, a.GParentID, a.AccLevel, a.Status, a.GCompanyID, a.TaraznameId, a.UseBabat, a.UseMaliat, Offline = false };
                // Zero rows updated means the GAccID is not yet in the table, and only then is the
                // row inserted. ParentID is looked up in the table, so a parent listed after its
                // child leaves that child's ParentID NULL.
                if (DbHelper.Execute("UPDATE tblCoding SET " + SetColumns + ", GCompanyID = @GCompanyID, Offline = @Offline WHERE GAccID = @GAccID", args, SqlCon, SqlTran, DatabaseName) == 0)
                    DbHelper.Execute("INSERT INTO tblCoding (" + Columns + ") SELECT " + Values, args, SqlCon, SqlTran, DatabaseName);
            }
        }

        public static void DeleteNotOffline(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes every row with Offline = 0, with no company filter.
            DbHelper.Execute("DELETE FROM tblCoding WHERE Offline = 0", null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertToOtherDB(List<AccountCodeView> LstAccountCode, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Hands DbHelper.CopyToOtherDB the table, its key column, an IN filter of the listed
            // GAccIDs built by DbHelper.InList, and the destination connection string.
            DbHelper.CopyToOtherDB("tblCoding", "GAccID", "GAccID IN (" + DbHelper.InList(LstAccountCode.Select(m => m.GAccID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }

        public static List<Coding2DetailGroupModel> SelectAllCoding2DetailGroup(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns all rows, unfiltered and in no set order.
            return DbHelper.Select<Coding2DetailGroupModel>("SELECT * FROM tblCoding2DetailGroup", null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertToOtherDB_Coding2Detail(List<Coding2DetailGroupModel> LstCoding2DetailGroup, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            DbHelper.CopyToOtherDB("tblCoding2DetailGroup", "GCoding2DetailGroupID", "GCoding2DetailGroupID IN (" + DbHelper.InList(LstCoding2DetailGroup.Select(m => m.GCoding2DetailGroupID)) + ")",
                DestinationSqlConnectionString, DatabaseName);
        }

        public static void InsertToOtherDB_TUA_User(List<TUA_UserModel> LstTUA_User, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Same copy pattern keyed by GuCode; the methods around it differ only in table and
            // key.
            DbHelper.CopyToOtherDB("TUA_User", "GuCode", "GuCode IN (" + DbHelper.InList(LstTUA_User.Select(m => m.GuCode)) + ")", DestinationSqlConnectionString, DatabaseName);
        }

        public static void InsertToOtherDB_TUA_ChildUser(List<TUA_ChildUserModel> LstTUA_ChildUser, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            DbHelper.CopyToOtherDB("TUA_ChildUser", "GChildUserID", "GChildUserID IN (" + DbHelper.InList(LstTUA_ChildUser.Select(m => m.GChildUserID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
