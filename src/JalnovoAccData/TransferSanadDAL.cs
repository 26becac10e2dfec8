/*
 * Each query runs on the caller's connection when one is given. Otherwise it runs on a new
 * SqlConnection that Connection builds from the given string, with the initial catalog replaced by
 * DatabaseName when that is not empty.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Companies and financial years of a destination database for transferring vouchers.
    public static class TransferSanadDAL
    {
        // the companies there other than this one
        public static List<CompanyModel> SelectCompany(string sqlconectionString, int CompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CompanyModel>("SELECT * FROM tblCompany WHERE CompanyID <> @CompanyID ORDER BY CompanyID", new { CompanyID },
                SqlCon ?? Connection(sqlconectionString, DatabaseName), SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns the years of one company in that database, in FinancialYear order. Note that
        /// CompanyID comes before the connection string here, the reverse of SelectCompany.
        /// </summary>
        public static List<YearModel> SelectYear(int CompanyID, string sqlconectionString, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<YearModel>("SELECT * FROM tblYear WHERE CompanyID = @CompanyID ORDER BY FinancialYear", new { CompanyID },
                SqlCon ?? Connection(sqlconectionString, DatabaseName), SqlTran, DatabaseName);
        }

        /// <summary>
        /// Only InitialCatalog is changed, and only when DatabaseName is not null or empty; every
        /// other setting in the string is kept as given.
        /// </summary>
        private static SqlConnection Connection(string sqlconectionString, string DatabaseName)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(sqlconectionString);
            if (!string.IsNullOrEmpty(DatabaseName))
                builder.InitialCatalog = DatabaseName;
            return new SqlConnection(builder.ConnectionString);
        }
    }
}
