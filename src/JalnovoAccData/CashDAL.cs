/*
 * Manages cash boxes in tblCash through DbHelper. Each box holds three sets of account references,
 * each an account ID with detail IDs: the G* set, the GDar* set and the GAccVakh* set. Inserts and
 * updates write all three, while the duplicate checks compare the first two sets against the other
 * boxes. The remaining methods read boxes singly, in name order, as ID-and-name pairs, or through
 * the cheques in tblChkd, and copy chosen boxes into another database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class CashDAL
    {
        public static Guid Insert(string CashName, decimal FirstPrice, decimal CurrentPrice, Guid GAccID, Guid GTafzilID, Guid GTafzilID5, Guid GTafzilID6,
            Guid GAccDarID, Guid GDarTafzilID, Guid GDarTafzilID5, Guid GDarTafzilID6, Guid GAccVakhId, Guid GVakhTafzilId, Guid GCompanyID, Guid GVakhTafzilId6, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The ID is generated here and returned; GCompanyID is written only by this insert, as
            // Update leaves it out.
            Guid GCashID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCash (GCashID, CashName, FirstPrice, CurrentPrice, GAccID, GTafzilID, GTafzilID5, GTafzilID6, GAccDarID, GDarTafzilID, GDarTafzilID5, GDarTafzilID6, GAccVakhId, GVakhTafzilId, GVakhTafzilId6, GCompanyID) " +
                "VALUES (@GCashID, @CashName, @FirstPrice, @CurrentPrice, @GAccID, @GTafzilID, @GTafzilID5, @GTafzilID6, @GAccDarID, @GDarTafzilID, @GDarTafzilID5, @GDarTafzilID6, @GAccVakhId, @GVakhTafzilId, @GVakhTafzilId6, @GCompanyID)",
                new { GCashID, GCompanyID, CashName, FirstPrice, CurrentPrice, GAccID, GTafzilID, GTafzilID5, GTafzilID6, GAccDarID, GDarTafzilID, GDarTafzilID5, GDarTafzilID6, GAccVakhId, GVakhTafzilId, GVakhTafzilId6 },
                SqlCon, SqlTran, DatabaseName);
            return GCashID;
        }

        public static void Update(Guid GCashID, string CashName, decimal FirstPrice, decimal CurrentPrice, Guid GAccID, Guid GTafzilID, Guid GTafzilID5, Guid GTafzilID6,
            Guid GAccDarID, Guid GDarTafzilID, Guid GDarTafzilID5, Guid GDarTafzilID6, Guid GAccVakhId, Guid GVakhTafzilId, Guid GVakhTafzilId6, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Rewrites every column except GCashID and GCompanyID for the row with the given ID;
            // an unknown ID matches no row and changes nothing.
            DbHelper.Execute("UPDATE tblCash SET CashName = @CashName, FirstPrice = @FirstPrice, CurrentPrice = @CurrentPrice, GAccID = @GAccID, GTafzilID = @GTafzilID, GTafzilID5 = @GTafzilID5, GTafzilID6 = @GTafzilID6, " +
                "GAccDarID = @GAccDarID, GDarTafzilID = @GDarTafzilID, GDarTafzilID5 = @GDarTafzilID5, GDarTafzilID6 = @GDarTafzilID6, GAccVakhId = @GAccVakhId, GVakhTafzilId = @GVakhTafzilId, GVakhTafzilId6 = @GVakhTafzilId6 WHERE GCashID = @GCashID",
                new { GCashID, CashName, FirstPrice, CurrentPrice, GAccID, GTafzilID, GTafzilID5, GTafzilID6, GAccDarID, GDarTafzilID, GDarTafzilID5, GDarTafzilID6, GAccVakhId, GVakhTafzilId, GVakhTafzilId6 },
                SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCash WHERE GCashID = @GCashID", new { GCashID }, SqlCon, SqlTran, DatabaseName);
        }

        public static CashModel Select(Guid GCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<CashModel>("SELECT * FROM tblCash WHERE GCashID = @GCashID", new { GCashID }, SqlCon, SqlTran, DatabaseName);
        }

        public static CashModel SelectNew(Guid GCashID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns exactly what Select returns for the same arguments.
            return Select(GCashID, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CashModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CashModel>("SELECT * FROM tblCash ORDER BY CashName", null, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CashModel> SelectAllForLookUp(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only GCashID and CashName are read, so the other properties of the returned models
            // keep CashModel's defaults.
            return DbHelper.Select<CashModel>("SELECT GCashID, CashName FROM tblCash ORDER BY CashName", null, SqlCon, SqlTran, DatabaseName);
        }

        // another cash box already keeps its money on this account and detail accounts
        public static bool DuplicateCode(CashModel Cash, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Counts boxes with the same four money references but a different GCashID, so the box
            // being edited never matches itself. For example, boxes A and B both on account X with
            // the same three detail IDs give a count of 1, and so true, when checking B.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCash WHERE GCashID <> @GCashID AND GAccID = @GAccID AND GTafzilID = @GTafzilID AND GTafzilID5 = @GTafzilID5 AND GTafzilID6 = @GTafzilID6",
                Cash, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // another cash box already keeps its cheques in process on this account and detail accounts
        public static bool DuplicateDarCode(CashModel Cash, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Same test as DuplicateCode over the four GDar* columns; a box that differs from
            // another in any one of the four IDs is not a duplicate.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCash WHERE GCashID <> @GCashID AND GAccDarID = @GAccDarID AND GDarTafzilID = @GDarTafzilID AND GDarTafzilID5 = @GDarTafzilID5 AND GDarTafzilID6 = @GDarTafzilID6",
                Cash, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        public static bool SelectByAccID(Guid GAccID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // True when the account appears in any box's GAccID, GAccDarID or GAccVakhId; the
            // detail IDs are not compared.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCash WHERE GAccID = @GAccID OR GAccDarID = @GAccID OR GAccVakhId = @GAccID", new { GAccID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // the cash boxes of these received cheques
        public static List<CashModel> SelectAllByChkds(string strLstId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstId is placed into the SQL text as is, so it must already be a list that SQL
            // Server accepts inside IN ( ); an empty string makes the statement invalid.
            return DbHelper.Select<CashModel>("SELECT * FROM tblCash WHERE GCashID IN (SELECT GCashID FROM tblChkd WHERE GChkdID IN (" + strLstId + "))", null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<CashModel> LstCash, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Null entries are dropped before the IDs go to DbHelper.InList. Its output forms the
            // IN filter that CopyToOtherDB receives along with the table name, key column and
            // destination connection string.
            DbHelper.CopyToOtherDB("tblCash", "GCashID", "GCashID IN (" + DbHelper.InList(LstCash.Where(m => m != null).Select(m => m.GCashID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
