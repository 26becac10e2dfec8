/*
 * Works like the income access code, but for tblTreasuryAutoOutgo: it inserts one outgo row under
 * a GTreasuryAutoID, deletes all rows of that parent, or reads them back as TreasuryAutoOutgoModel
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TreasuryAutoOutgoDAL
    {
        public static Guid Insert(TreasuryAutoOutgoModel TreasuryAutoOutgo, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The Guid has to be assigned before DbHelper.Execute because the model itself is the
            // parameter source. Without this step, @GTreasuryAutoOutgoID would be whatever the
            // caller left there, which is Guid.Empty on a fresh model.
            TreasuryAutoOutgo.GTreasuryAutoOutgoID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTreasuryAutoOutgo (GTreasuryAutoOutgoID, GTreasuryAutoID, TreasuryAutoTypeCode, TreasuryAutoTypeID, TreasuryAutoOutgoPrice, TreasuryAutoOutgoDesc) " +
                "VALUES (@GTreasuryAutoOutgoID, @GTreasuryAutoID, @TreasuryAutoTypeCode, @TreasuryAutoTypeID, @TreasuryAutoOutgoPrice, @TreasuryAutoOutgoDesc)",
                TreasuryAutoOutgo, SqlCon, SqlTran, DatabaseName);
            return TreasuryAutoOutgo.GTreasuryAutoOutgoID;
        }

        public static void DeleteByGTreasuryAutoID(Guid GTreasuryAutoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTreasuryAutoOutgo WHERE GTreasuryAutoID = @GTreasuryAutoID", new { GTreasuryAutoID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<TreasuryAutoOutgoModel> SelectByGTreasuryAutoID(Guid GTreasuryAutoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The query has no ORDER BY, so SQL Server gives no guaranteed order for the outgo
            // rows.
            return DbHelper.Select<TreasuryAutoOutgoModel>("SELECT * FROM tblTreasuryAutoOutgo WHERE GTreasuryAutoID = @GTreasuryAutoID", new { GTreasuryAutoID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
