/*
 * Stores the debit and credit rows of a voucher in tblSanadrad. Insert stamps each row with the
 * voucher id and numbers it on from the table's highest SanadradId. Rows are removed per voucher
 * and read back with account code and name and currency name joined in. A set of vouchers' rows
 * can be copied to another database and renumbered there.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class SanadradData
    {
        /// <summary>
        /// PriceKind is 0 for a row with a nonzero Debit and 1 otherwise, so ordering by it puts
        /// debit rows first; the LEFT JOINs keep rows whose account or currency row is missing,
        /// with nulls in the joined columns.
        /// </summary>
        private const string SelectSql = "SELECT r.*, c.AccCode, c.AccName, t.CurrencyTypeName, CASE WHEN r.Debit <> 0 THEN 0 ELSE 1 END AS PriceKind " +
            "FROM tblSanadrad r LEFT JOIN tblCoding c ON c.GAccID = r.GAccID LEFT JOIN tblCurrencyType t ON t.GCurrencyTypeID = r.GCurrencyTypeID ";

        public static void Insert(Guid GSanadID, List<SanadradModel> lstSanadrad, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A null list inserts nothing; an empty list still runs the MAX query but no INSERT.
            if (lstSanadrad == null)
                return;
            // Numbering continues from the highest SanadradId in the whole table, or from 0 when
            // it is empty; example: with a maximum of 120, three rows get 121, 122 and 123.
            int SanadradId = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(SanadradId), 0) FROM tblSanadrad", null, SqlCon, SqlTran, DatabaseName));
            foreach (SanadradModel row in lstSanadrad)
            {
                // The caller's row objects are changed here, so they carry the voucher id after
                // the call.
                row.GSanadID = GSanadID;
                SanadradId++;
                // A null Description is stored as an empty string; every other column is taken
                // from the row as it is.
                DbHelper.Execute("INSERT INTO tblSanadrad (SanadradId, GSanadID, GAccID, GSubDetailID, GSubDetailID5, GSubDetailID6, Debit, Credit, Description, AccKind, SerialId, " +
                    "GCurrencyTypeID, CurrencyPrice, CurrencyRate, ArticleTypeCode, VatKind, MashmolKind, GSubDetailIDVAT) VALUES (@SanadradId, @GSanadID, @GAccID, @GSubDetailID, " +
                    "@GSubDetailID5, @GSubDetailID6, @Debit, @Credit, @Description, @AccKind, @SerialId, @GCurrencyTypeID, @CurrencyPrice, @CurrencyRate, @ArticleTypeCode, @VatKind, " +
                    "@MashmolKind, @GSubDetailIDVAT)",
                    new { SanadradId, row.GSanadID, row.GAccID, row.GSubDetailID, row.GSubDetailID5, row.GSubDetailID6, row.Debit, row.Credit, Description = row.Description ?? "", row.AccKind,
                        row.SerialId, row.GCurrencyTypeID, row.CurrencyPrice, row.CurrencyRate, row.ArticleTypeCode, row.VatKind, row.MashmolKind, row.GSubDetailIDVAT },
                    SqlCon, SqlTran, DatabaseName);
            }
        }

        public static void DeleteBySanadID(Guid GSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblSanadrad WHERE GSanadID = @GSanadID", new { GSanadID }, SqlCon, SqlTran, DatabaseName);
        }

        // OrderBy: columns of the rows, e.g. "PriceKind, SanadradId" (debit rows first, then in entry order)
        public static List<SanadradModel> SelectAll(Guid GSanadID, string OrderBy, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // OrderBy is pasted into the SQL text, so it must name columns of this query, such as
            // PriceKind or r.SanadradId.
            return DbHelper.Select<SanadradModel>(SelectSql + "WHERE r.GSanadID = @GSanadID ORDER BY " + OrderBy, new { GSanadID }, SqlCon, SqlTran, DatabaseName);
        }

        // AccKind 0: all rows of the voucher, else only the rows of that kind
        public static List<SanadradModel> SelectByGSanadID(Guid GSanadID, int AccKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Example: AccKind 0 makes the first test true for every row, while AccKind 2 keeps
            // only rows whose AccKind is 2.
            return DbHelper.Select<SanadradModel>(SelectSql + "WHERE r.GSanadID = @GSanadID AND (@AccKind = 0 OR r.AccKind = @AccKind) ORDER BY r.SanadradId",
                new { GSanadID, AccKind }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SanadradModel> SelectAllByListID(string strLstID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstID goes into the IN list as written, so it must already be a comma-separated
            // list of quoted ids.
            return DbHelper.Select<SanadradModel>("SELECT * FROM tblSanadrad WHERE GSanadID IN (" + strLstID + ") ORDER BY SanadradId", null, SqlCon, SqlTran, DatabaseName);
        }

        // The rows of these vouchers, numbered on in the destination.
        public static void InsertToOtherDB(List<SanadradModel> LstSanadrad, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Duplicate voucher ids are dropped before the IN list is built; the last argument
            // gives each copied row a SanadradId one above the destination's highest.
            DbHelper.CopyToOtherDB("tblSanadrad", "SanadradId", "GSanadID IN (" + DbHelper.InList(LstSanadrad.Select(m => m.GSanadID).Distinct()) + ")", DestinationSqlConnectionString, DatabaseName,
                "SanadradId = (SELECT COALESCE(MAX(SanadradId), 0) + 1 FROM tblSanadrad)");
        }
    }
}
