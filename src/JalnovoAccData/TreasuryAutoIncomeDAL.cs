/*
 * Stores, removes and reads tblTreasuryAutoIncome rows that belong to a GTreasuryAutoID, each
 * method sending one SQL statement through DbHelper. The optional SqlCon, SqlTran and DatabaseName
 * are handed to DbHelper unchanged on every call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TreasuryAutoIncomeDAL
    {
        public static Guid Insert(TreasuryAutoIncomeModel TreasuryAutoIncome, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The new key is written onto the caller's model before the insert, so the
            // @GTreasuryAutoIncomeID parameter reads it and the caller's object holds the same key
            // afterwards. A null model throws here.
            TreasuryAutoIncome.GTreasuryAutoIncomeID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTreasuryAutoIncome (GTreasuryAutoIncomeID, GTreasuryAutoID, TreasuryAutoTypeCode, TreasuryAutoTypeID, TreasuryAutoIncomePrice, TreasuryAutoIncomeDesc) " +
                "VALUES (@GTreasuryAutoIncomeID, @GTreasuryAutoID, @TreasuryAutoTypeCode, @TreasuryAutoTypeID, @TreasuryAutoIncomePrice, @TreasuryAutoIncomeDesc)",
                TreasuryAutoIncome, SqlCon, SqlTran, DatabaseName);
            return TreasuryAutoIncome.GTreasuryAutoIncomeID;
        }

        public static void DeleteByGTreasuryAutoID(Guid GTreasuryAutoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes every income row of the parent id in one statement; an id with no rows just
            // affects none.
            DbHelper.Execute("DELETE FROM tblTreasuryAutoIncome WHERE GTreasuryAutoID = @GTreasuryAutoID", new { GTreasuryAutoID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<TreasuryAutoIncomeModel> SelectByGTreasuryAutoID(Guid GTreasuryAutoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TreasuryAutoIncomeModel>("SELECT * FROM tblTreasuryAutoIncome WHERE GTreasuryAutoID = @GTreasuryAutoID", new { GTreasuryAutoID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
