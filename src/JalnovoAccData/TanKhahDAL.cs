/*
 * Stores funds in tblTankhah. Each fund has a name, an opening amount, and the account plus three
 * detail-account ids that hold its money. Funds are inserted with a new id, updated or deleted by
 * that id, and read singly or all sorted by name. Callers can check whether a fund exists, or
 * whether another fund already uses the same account combination, before saving. Select just calls
 * SelectNew, and a single fund can be copied to another database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TanKhahDAL
    {
        public static Guid Insert(string TankhahName, decimal FirstPrice, Guid GAccID, Guid GTafzilID, Guid GTafzilID5, Guid GTafzilID6, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A fresh id is always made; GCompanyID is written only here, since Update never sets
            // it.
            Guid GTankhahID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTankhah (GTankhahID, TankhahName, FirstPrice, GAccID, GTafzilID, GTafzilID5, GTafzilID6, GCompanyID) VALUES (@GTankhahID, @TankhahName, @FirstPrice, @GAccID, @GTafzilID, @GTafzilID5, @GTafzilID6, @GCompanyID)",
                new { GTankhahID, TankhahName, FirstPrice, GAccID, GTafzilID, GTafzilID5, GTafzilID6, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GTankhahID;
        }

        public static void Update(Guid GTankhahID, string TankhahName, decimal FirstPrice, Guid GAccID, Guid GTafzilID, Guid GTafzilID5, Guid GTafzilID6, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Rewrites every column except GCompanyID, even fields the caller did not mean to
            // change.
            DbHelper.Execute("UPDATE tblTankhah SET TankhahName = @TankhahName, FirstPrice = @FirstPrice, GAccID = @GAccID, GTafzilID = @GTafzilID, GTafzilID5 = @GTafzilID5, GTafzilID6 = @GTafzilID6 WHERE GTankhahID = @GTankhahID",
                new { GTankhahID, TankhahName, FirstPrice, GAccID, GTafzilID, GTafzilID5, GTafzilID6 }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GTankhahID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTankhah WHERE GTankhahID = @GTankhahID", new { GTankhahID }, SqlCon, SqlTran, DatabaseName);
        }

        public static TanKhahModel SelectNew(Guid GTankhahID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Both Select and SelectNew run this query, so either gives the same result.
            return DbHelper.SelectOne<TanKhahModel>("SELECT * FROM tblTankhah WHERE GTankhahID = @GTankhahID", new { GTankhahID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<TanKhahModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TanKhahModel>("SELECT * FROM tblTankhah ORDER BY TankhahName", null, SqlCon, SqlTran, DatabaseName);
        }

        // another fund already keeps its money on this account and detail accounts
        public static bool DuplicateCode(TanKhahModel Tankhah, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The model is the parameter object; all four account ids must match for a clash, so
            // funds that differ in any one detail id are not duplicates, and a new fund with
            // Guid.Empty is compared against every fund.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblTankhah WHERE GTankhahID <> @GTankhahID AND GAccID = @GAccID AND GTafzilID = @GTafzilID AND GTafzilID5 = @GTafzilID5 AND GTafzilID6 = @GTafzilID6",
                Tankhah, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        public static bool SelectByGTankhahID(Guid GTankhahID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // True when a fund with this id is stored, such as before deciding between Update and
            // Insert.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblTankhah WHERE GTankhahID = @GTankhahID", new { GTankhahID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        public static TanKhahModel Select(Guid GTankhahID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectNew(GTankhahID, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(TanKhahModel TanKhah, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // A null model copies nothing; otherwise the WHERE is built from a one-item InList so
            // the id is written the way DbHelper formats ids.
            if (TanKhah != null)
                DbHelper.CopyToOtherDB("tblTankhah", "GTankhahID", "GTankhahID = " + DbHelper.InList(new[] { TanKhah.GTankhahID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
