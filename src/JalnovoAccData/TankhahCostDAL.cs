/*
 * Stores the cost records of funds in tblTankhahCost. A record can be inserted, updated, linked to
 * a voucher through GSanadId, deleted and read. Reads join the fund name and, when the voucher is
 * not deleted, its SanadNo, and Select also attaches the full fund model. GetTankhahCostAtfNo
 * proposes the next number as one above the highest numeric TankhahCostNo.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TankhahCostDAL
    {
        /// <summary>
        /// The inner join drops costs whose fund row is missing; IsDeleted = 0 sits in the LEFT
        /// JOIN's ON, so costs with no voucher or a deleted one are still listed, with SanadNo
        /// null.
        /// </summary>
        private const string SelectSql = "SELECT c.*, t.TankhahName, s.SanadNo FROM tblTankhahCost c JOIN tblTankhah t ON t.GTankhahID = c.GTankhahID LEFT JOIN tblSanad s ON s.GSanadID = c.GSanadId AND s.IsDeleted = 0 ";

        public static Guid Insert(TankhahCostModel TankhahCost, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Always makes a new id, overwriting any the caller had set, and returns it.
            TankhahCost.GTankhahCostID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTankhahCost (GTankhahCostID, GTankhahID, TankhahCostNo, CreateDate, TankhahDesc, IsDetail, FinancialYear, GSanadId, CreatedBy, CreatedDate, LastUpdatedBy, LastUpdatedDate, OkBy, OkDate) " +
                "VALUES (@GTankhahCostID, @GTankhahID, @TankhahCostNo, @CreateDate, @TankhahDesc, @IsDetail, @FinancialYear, @GSanadId, @CreatedBy, @CreatedDate, @LastUpdatedBy, @LastUpdatedDate, @OkBy, @OkDate)",
                TankhahCost, SqlCon, SqlTran, DatabaseName);
            return TankhahCost.GTankhahCostID;
        }

        public static void Update(TankhahCostModel TankhahCost, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // FinancialYear, GSanadId and the Created fields are not touched here; GSanadId
            // changes only through UpdateSanadID.
            DbHelper.Execute("UPDATE tblTankhahCost SET GTankhahID = @GTankhahID, TankhahCostNo = @TankhahCostNo, CreateDate = @CreateDate, TankhahDesc = @TankhahDesc, IsDetail = @IsDetail, " +
                "LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate, OkBy = @OkBy, OkDate = @OkDate WHERE GTankhahCostID = @GTankhahCostID",
                TankhahCost, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateSanadID(Guid GTankhahCostID, Guid GSanadId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblTankhahCost SET GSanadId = @GSanadId WHERE GTankhahCostID = @GTankhahCostID", new { GTankhahCostID, GSanadId }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GTankhahCostID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTankhahCost WHERE GTankhahCostID = @GTankhahCostID", new { GTankhahCostID }, SqlCon, SqlTran, DatabaseName);
        }

        public static TankhahCostModel Select(Guid GTankhahCostID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            TankhahCostModel TankhahCost = DbHelper.SelectOne<TankhahCostModel>(SelectSql + "WHERE c.GTankhahCostID = @GTankhahCostID", new { GTankhahCostID }, SqlCon, SqlTran, DatabaseName);
            // A missing cost is returned as null; for a found one, the fund is loaded by a second
            // query with the same connection and transaction.
            if (TankhahCost != null)
                TankhahCost.Tankhah = TanKhahDAL.SelectNew(TankhahCost.GTankhahID, SqlCon, SqlTran, DatabaseName);
            return TankhahCost;
        }

        public static List<TankhahCostModel> SelectAll(int FinancialYear, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The CAST sorts numbers within a date numerically, 2 before 10, so every
            // TankhahCostNo of the year must be numeric.
            return DbHelper.Select<TankhahCostModel>(SelectSql + "WHERE c.FinancialYear = @FinancialYear ORDER BY c.CreateDate, CAST(c.TankhahCostNo AS INT)", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static string SelectByID(Guid GTankhahCostID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return (string)DbHelper.Scalar("SELECT TankhahCostNo FROM tblTankhahCost WHERE GTankhahCostID = @GTankhahCostID", new { GTankhahCostID }, SqlCon, SqlTran, DatabaseName);
        }

        public static string GetTankhahCostAtfNo(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The count spans all years and funds, and the table gives "1" when it is empty;
            // example: numbers 7 and 12 give "13".
            return Convert.ToString(DbHelper.Scalar("SELECT COALESCE(MAX(CAST(TankhahCostNo AS INT)), 0) + 1 FROM tblTankhahCost", null, SqlCon, SqlTran, DatabaseName));
        }

        public static void InsertInOtherDB(TankhahCostModel TankhahCost, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // TankhahCost must not be null here, since its id is read without a check; the copy
            // keeps the same GTankhahCostID.
            DbHelper.CopyToOtherDB("tblTankhahCost", "GTankhahCostID", "GTankhahCostID = " + DbHelper.InList(new[] { TankhahCost.GTankhahCostID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
