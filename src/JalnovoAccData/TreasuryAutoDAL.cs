/*
 * Saves and reads tblTreasuryAuto records for each financial year and links each one to a sanad
 * through GSanadID. Insert creates a record, Update edits its date and description, UpdateSanad
 * sets the sanad link, and SelectAll lists one year's records by TreasuryAutoDate.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TreasuryAutoDAL
    {
        /// <summary>
        /// Overwrites any key already on the model with a new Guid and returns that Guid.
        /// </summary>
        public static Guid Insert(TreasuryAutoModel TreasuryAuto, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            TreasuryAuto.GTreasuryAutoID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTreasuryAuto (GTreasuryAutoID, TreasuryAutoDate, TreasuryAutoDesc, FinancialYear, GSanadID, GCreatedBy, CreatedDate, GLastUpdateBy, LastUpdateDate) " +
                "VALUES (@GTreasuryAutoID, @TreasuryAutoDate, @TreasuryAutoDesc, @FinancialYear, @GSanadID, @GCreatedBy, @CreatedDate, @GLastUpdateBy, @LastUpdateDate)",
                TreasuryAuto, SqlCon, SqlTran, DatabaseName);
            return TreasuryAuto.GTreasuryAutoID;
        }

        /// <summary>
        /// Changes only the date, the description and the last-update fields. FinancialYear,
        /// GSanadID and the created fields keep the values they were inserted with.
        /// </summary>
        public static void Update(TreasuryAutoModel TreasuryAuto, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblTreasuryAuto SET TreasuryAutoDate = @TreasuryAutoDate, TreasuryAutoDesc = @TreasuryAutoDesc, GLastUpdateBy = @GLastUpdateBy, LastUpdateDate = @LastUpdateDate WHERE GTreasuryAutoID = @GTreasuryAutoID",
                TreasuryAuto, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Also sets GSanadID on the passed model, so after the call the caller's object holds the
        /// same value as the row.
        /// </summary>
        public static void UpdateSanad(TreasuryAutoModel TreasuryAuto, Guid GSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            TreasuryAuto.GSanadID = GSanadID;
            DbHelper.Execute("UPDATE tblTreasuryAuto SET GSanadID = @GSanadID WHERE GTreasuryAutoID = @GTreasuryAutoID", TreasuryAuto, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GTreasuryAutoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTreasuryAuto WHERE GTreasuryAutoID = @GTreasuryAutoID", new { GTreasuryAutoID }, SqlCon, SqlTran, DatabaseName);
        }

        public static TreasuryAutoModel Select(Guid GTreasuryAutoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<TreasuryAutoModel>("SELECT * FROM tblTreasuryAuto WHERE GTreasuryAutoID = @GTreasuryAutoID", new { GTreasuryAutoID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<TreasuryAutoModel> SelectAll(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TreasuryAutoModel>("SELECT * FROM tblTreasuryAuto WHERE FinancialYear = @FinancialYear ORDER BY TreasuryAutoDate", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
