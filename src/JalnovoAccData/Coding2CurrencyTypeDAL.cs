/*
 * Keeps tblCoding2CurrencyType rows, each pairing a GAccID with a GCurrencyTypeID under one
 * company. Insert accepts a caller-chosen id or makes one when given Guid.Empty, and returns the
 * id it used. Update, Delete and Select address rows by that id, and SelectAll returns every row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class Coding2CurrencyTypeDAL
    {
        public static Guid Insert(Guid GCoding2CurrencyTypelID, Guid GAccID, Guid GCurrencyTypeID, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only Guid.Empty is replaced. Any other value is inserted as given, so the caller
            // must not pass an id that already exists.
            if (GCoding2CurrencyTypelID == Guid.Empty)
                GCoding2CurrencyTypelID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCoding2CurrencyType (GCoding2CurrencyTypelID, GAccID, GCurrencyTypeID, GCompanyID) VALUES (@GCoding2CurrencyTypelID, @GAccID, @GCurrencyTypeID, @GCompanyID)",
                new { GCoding2CurrencyTypelID, GAccID, GCurrencyTypeID, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GCoding2CurrencyTypelID;
        }

        /// <summary>
        /// Can repoint the link to another account or currency type. GCompanyID stays as inserted.
        /// </summary>
        public static void Update(Guid GCoding2CurrencyTypelID, Guid GAccID, Guid GCurrencyTypeID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblCoding2CurrencyType SET GAccID = @GAccID, GCurrencyTypeID = @GCurrencyTypeID WHERE GCoding2CurrencyTypelID = @GCoding2CurrencyTypelID",
                new { GCoding2CurrencyTypelID, GAccID, GCurrencyTypeID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GCoding2CurrencyTypelID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCoding2CurrencyType WHERE GCoding2CurrencyTypelID = @GCoding2CurrencyTypelID", new { GCoding2CurrencyTypelID }, SqlCon, SqlTran, DatabaseName);
        }

        public static Coding2CurrencyTypeModel Select(Guid GCoding2CurrencyTypelID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<Coding2CurrencyTypeModel>("SELECT * FROM tblCoding2CurrencyType WHERE GCoding2CurrencyTypelID = @GCoding2CurrencyTypelID", new { GCoding2CurrencyTypelID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// There is no ORDER BY, so rows come back in whatever order the server returns.
        /// </summary>
        public static List<Coding2CurrencyTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<Coding2CurrencyTypeModel>("SELECT * FROM tblCoding2CurrencyType", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
