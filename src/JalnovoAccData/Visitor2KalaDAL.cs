/*
 * Keeps the tblVisitor2Kala pairs of GVisitorID and GKalaID. Pairs are added one at a time,
 * removed all together for a visitor, or listed per visitor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class Visitor2KalaDAL
    {
        public static void Insert(Guid GVisitorID, Guid GKalaID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // No key is generated, because the row is only the two ids. Nothing in this method
            // looks for an existing pair before inserting.
            DbHelper.Execute("INSERT INTO tblVisitor2Kala (GVisitorID, GKalaID) VALUES (@GVisitorID, @GKalaID)", new { GVisitorID, GKalaID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByVisitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblVisitor2Kala WHERE GVisitorID = @GVisitorID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<Visitor2KalaModel> SelectByVizitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Sorting on the GKalaID uniqueidentifier follows SQL Server's Guid comparison order,
            // not the text order of the ids.
            return DbHelper.Select<Visitor2KalaModel>("SELECT * FROM tblVisitor2Kala WHERE GVisitorID = @GVisitorID ORDER BY GKalaID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
