/*
 * Keeps tblCurrencyType rows, each with a CurrencyTypeName and a CurrencyTypeEName under one
 * company. Insert returns a new id, and Update, Delete and Select address a row by it. The list
 * reads order by CurrencyTypeName and return either full rows or only id and name for lookups.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CurrencyTypeDAL
    {
        /// <summary>
        /// GCompanyID is written only here. Update changes the two names but not the company.
        /// </summary>
        public static Guid Insert(string CurrencyTypeName, string CurrencyTypeEName, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GCurrencyTypeID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCurrencyType (GCurrencyTypeID, CurrencyTypeName, CurrencyTypeEName, GCompanyID) VALUES (@GCurrencyTypeID, @CurrencyTypeName, @CurrencyTypeEName, @GCompanyID)",
                new { GCurrencyTypeID, CurrencyTypeName, CurrencyTypeEName, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GCurrencyTypeID;
        }

        public static void Update(Guid GCurrencyTypeID, string CurrencyTypeName, string CurrencyTypeEName, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblCurrencyType SET CurrencyTypeName = @CurrencyTypeName, CurrencyTypeEName = @CurrencyTypeEName WHERE GCurrencyTypeID = @GCurrencyTypeID",
                new { GCurrencyTypeID, CurrencyTypeName, CurrencyTypeEName }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Deletes only the type row. This method does not touch tblCurrencyPrice or
        /// tblCoding2CurrencyType rows that carry the same GCurrencyTypeID.
        /// </summary>
        public static void Delete(Guid GCurrencyTypeID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCurrencyType WHERE GCurrencyTypeID = @GCurrencyTypeID", new { GCurrencyTypeID }, SqlCon, SqlTran, DatabaseName);
        }

        public static CurrencyTypeModel Select(Guid GCurrencyTypeID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<CurrencyTypeModel>("SELECT * FROM tblCurrencyType WHERE GCurrencyTypeID = @GCurrencyTypeID", new { GCurrencyTypeID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CurrencyTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CurrencyTypeModel>("SELECT * FROM tblCurrencyType ORDER BY CurrencyTypeName", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CurrencyTypeModel> SelectAllForLookUp(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only GCurrencyTypeID and CurrencyTypeName are read. CurrencyTypeEName and GCompanyID
            // are not loaded into the returned models.
            return DbHelper.Select<CurrencyTypeModel>("SELECT GCurrencyTypeID, CurrencyTypeName FROM tblCurrencyType ORDER BY CurrencyTypeName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
