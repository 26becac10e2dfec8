/*
 * Keeps tblCurrencyPrice rows, each holding a Price and an EffectiveDate for one GCurrencyTypeID.
 * Insert returns a new id, and Update, Delete and Select address a row by it. SelectAll returns
 * every price of every currency type.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CurrencyPriceDAL
    {
        /// <summary>
        /// The id is always new, so two prices for the same currency and EffectiveDate are stored
        /// as separate rows.
        /// </summary>
        public static Guid Insert(Guid GCurrencyTypeID, string EffectiveDate, decimal Price, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GCurrencyPriceID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCurrencyPrice (GCurrencyPriceID, GCurrencyTypeID, EffectiveDate, Price, GCompanyID) VALUES (@GCurrencyPriceID, @GCurrencyTypeID, @EffectiveDate, @Price, @GCompanyID)",
                new { GCurrencyPriceID, GCurrencyTypeID, EffectiveDate, Price, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GCurrencyPriceID;
        }

        /// <summary>
        /// Can move a price to another currency type. GCompanyID stays as inserted.
        /// </summary>
        public static void Update(Guid GCurrencyPriceID, Guid GCurrencyTypeID, string EffectiveDate, decimal Price, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblCurrencyPrice SET GCurrencyTypeID = @GCurrencyTypeID, EffectiveDate = @EffectiveDate, Price = @Price WHERE GCurrencyPriceID = @GCurrencyPriceID",
                new { GCurrencyPriceID, GCurrencyTypeID, EffectiveDate, Price }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GCurrencyPriceID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCurrencyPrice WHERE GCurrencyPriceID = @GCurrencyPriceID", new { GCurrencyPriceID }, SqlCon, SqlTran, DatabaseName);
        }

        public static CurrencyPriceModel Select(Guid GCurrencyPriceID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<CurrencyPriceModel>("SELECT * FROM tblCurrencyPrice WHERE GCurrencyPriceID = @GCurrencyPriceID", new { GCurrencyPriceID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CurrencyPriceModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Ordered by EffectiveDate across all currency types together, not grouped by
            // currency.
            return DbHelper.Select<CurrencyPriceModel>("SELECT * FROM tblCurrencyPrice ORDER BY EffectiveDate", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
