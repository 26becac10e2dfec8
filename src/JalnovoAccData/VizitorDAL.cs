/*
 * Writes and reads tblVizitor rows through DbHelper. Writes take each column as a separate
 * argument, while reads return VizitorModel objects. Insert creates the GVisitorID, and Update and
 * Delete find the row by that id. The selects look up visitors by their own GSubDetailID or
 * through the GDetailID of the matching tblSubDetailGroup row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class VizitorDAL
    {
        public static Guid Insert(string VizitorCode, string VizitorName, Guid GSubDetailID, decimal Vasighe, string Mobile, string Fax, string Phone, string Address, Guid GCompanyID, bool Active,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The key is created in code rather than by the database, and it is the method's
            // return value.
            Guid GVisitorID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblVizitor (GVisitorID, VizitorCode, VizitorName, GSubDetailID, Vasighe, Mobile, Fax, Phone, Address, GCompanyID, Active) " +
                "VALUES (@GVisitorID, @VizitorCode, @VizitorName, @GSubDetailID, @Vasighe, @Mobile, @Fax, @Phone, @Address, @GCompanyID, @Active)",
                new { GVisitorID, VizitorCode, VizitorName, GSubDetailID, Vasighe, Mobile, Fax, Phone, Address, GCompanyID, Active }, SqlCon, SqlTran, DatabaseName);
            return GVisitorID;
        }

        public static void Update(Guid GVisitorID, string VizitorCode, string VizitorName, Guid GSubDetailID, decimal Vasighe, string Mobile, string Fax, string Phone, string Address, bool Active,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // GCompanyID is not in the SET list, so a visitor keeps the company it was given at
            // insert. A GVisitorID with no row makes the UPDATE change nothing.
            DbHelper.Execute("UPDATE tblVizitor SET VizitorCode = @VizitorCode, VizitorName = @VizitorName, GSubDetailID = @GSubDetailID, Vasighe = @Vasighe, Mobile = @Mobile, Fax = @Fax, " +
                "Phone = @Phone, Address = @Address, Active = @Active WHERE GVisitorID = @GVisitorID",
                new { GVisitorID, VizitorCode, VizitorName, GSubDetailID, Vasighe, Mobile, Fax, Phone, Address, Active }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only the tblVizitor row is removed. Rows in tblVisitor2Kala, tblVisitorToCustomer,
            // tblVizitorPursantDetail and tblVizitorToRoute with the same GVisitorID are deleted
            // only through their own DeleteByVisitorID methods.
            DbHelper.Execute("DELETE FROM tblVizitor WHERE GVisitorID = @GVisitorID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }

        public static bool RecordCanDelete(string TableName, string FieldName, Guid Value, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The Guid is converted to its default 36-character hyphenated text before it is
            // passed on.
            return TblCustomerDAL.recordCanDelete(TableName, FieldName, Value.ToString(), SqlCon, SqlTran, DatabaseName);
        }

        public static VizitorModel SelectBySubDetailID(Guid GSubDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<VizitorModel>("SELECT * FROM tblVizitor WHERE GSubDetailID = @GSubDetailID", new { GSubDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<VizitorModel> SelectAllWithSubDetail(Guid GDetailID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A visitor appears once for each tblSubDetailGroup row that matches both its
            // GSubDetailID and the given GDetailID, and results are in VizitorCode order.
            return DbHelper.Select<VizitorModel>("SELECT v.* FROM tblVizitor v JOIN tblSubDetailGroup s ON s.GSubDetailID = v.GSubDetailID WHERE s.GDetailID = @GDetailID ORDER BY v.VizitorCode",
                new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
