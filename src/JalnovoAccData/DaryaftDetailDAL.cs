/*
 * Writes and reads the rows of a receipt, each naming an account with up to three detail accounts,
 * an amount and its currency values. Rows belong to a receipt through GDaryaftID, and
 * DeleteByDaryaftID clears all of them at once, so a receipt's rows can be replaced by deleting
 * them and inserting the new set.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    // The accounts a receipt is received from.
    public static class DaryaftDetailDAL
    {
        public static Guid Insert(Guid GDaryaftID, Guid GAccID, Guid GTafzilID, Guid GTafzilID5, Guid GTafzilID6, decimal Price, Guid GCurrencyTypeID, decimal CurrencyPrice, decimal CurrencyRate,
            string pDescription, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A fresh id is made on every call, so inserting the same values twice gives two rows.
            Guid GDaryaftDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblDaryaftDetail (GDaryaftDetailID, GDaryaftID, GAccID, GTafzilID, GTafzilID5, GTafzilID6, Price, GCurrencyTypeID, CurrencyPrice, CurrencyRate, pDescription, GCompanyID) " +
                "VALUES (@GDaryaftDetailID, @GDaryaftID, @GAccID, @GTafzilID, @GTafzilID5, @GTafzilID6, @Price, @GCurrencyTypeID, @CurrencyPrice, @CurrencyRate, @pDescription, @GCompanyID)",
                new { GDaryaftDetailID, GDaryaftID, GAccID, GTafzilID, GTafzilID5, GTafzilID6, Price, GCurrencyTypeID, CurrencyPrice, CurrencyRate, pDescription, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GDaryaftDetailID;
        }

        public static void DeleteByDaryaftID(Guid GDaryaftID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblDaryaftDetail WHERE GDaryaftID = @GDaryaftID", new { GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }

        // The receipt's rows, largest first, with the detail account's name.
        public static List<DaryaftDetailModel> Selectd(Guid GDaryaftID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The LEFT JOIN keeps a row whose GTafzilID matches no detail account, with TafzilName
            // null.
            return DbHelper.Select<DaryaftDetailModel>("SELECT tblDaryaftDetail.*, s.SubDetailName AS TafzilName FROM tblDaryaftDetail LEFT JOIN tblSubDetailGroup s ON s.GSubDetailID = tblDaryaftDetail.GTafzilID " +
                "WHERE tblDaryaftDetail.GDaryaftID = @GDaryaftID ORDER BY tblDaryaftDetail.Price DESC", new { GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<DaryaftDetailModel> LstDaryaftDetail, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // An empty list becomes "IN (NULL)", which matches no row, so nothing is copied; rows
            // whose id is already in the destination are skipped.
            DbHelper.CopyToOtherDB("tblDaryaftDetail", "GDaryaftDetailID", "GDaryaftDetailID IN (" + DbHelper.InList(LstDaryaftDetail.Select(m => m.GDaryaftDetailID)) + ")",
                DestinationSqlConnectionString, DatabaseName);
        }
    }
}
