/*
 * Stores the detail rows of a bank transaction in tblBankTransDetail through DbHelper. Insert adds
 * one row under a fresh ID, DeleteByBankTransID removes all rows of a transaction, and
 * SelectByBankTransId reads them back. Every method takes an optional connection, transaction and
 * database name and passes them straight to DbHelper, so several calls can share one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class BankTransDetailDAL
    {
        public static Guid Insert(BankTransDetailModel BankTransDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The new ID is written onto the caller's model before the insert, so the object
            // carries it afterwards and the SQL parameters read it from that same object.
            BankTransDetail.BankTransDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBankTransDetail (BankTransDetailID, GBankTransID, BankTransDate, ArticleTypeCode, GAccID, GSubDetailID, GSubDetailID5, GSubDetailID6, Debit, Credit, Description) " +
                "VALUES (@BankTransDetailID, @GBankTransID, @BankTransDate, @ArticleTypeCode, @GAccID, @GSubDetailID, @GSubDetailID5, @GSubDetailID6, @Debit, @Credit, @Description)",
                BankTransDetail, SqlCon, SqlTran, DatabaseName);
            return BankTransDetail.BankTransDetailID;
        }

        /// <summary>
        /// Removes every detail row of the given transaction in one statement; a transaction with
        /// no rows changes nothing.
        /// </summary>
        public static void DeleteByBankTransID(Guid GBankTransID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblBankTransDetail WHERE GBankTransID = @GBankTransID", new { GBankTransID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Rows come back in BankTransDate order; rows on the same date have no fixed order among
        /// themselves.
        /// </summary>
        public static List<BankTransDetailModel> SelectByBankTransId(Guid GBankTransID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<BankTransDetailModel>("SELECT * FROM tblBankTransDetail WHERE GBankTransID = @GBankTransID ORDER BY BankTransDate", new { GBankTransID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
