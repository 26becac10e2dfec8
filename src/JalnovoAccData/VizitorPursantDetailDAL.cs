/*
 * Stores DarsadPursant rows for each visitor, each with a StartDate, in tblVizitorPursantDetail.
 * Rows are added singly, removed all together per visitor, and read back ordered by StartDate.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class VizitorPursantDetailDAL
    {
        public static void Insert(Guid GVisitorID, string StartDate, decimal DarsadPursant, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // No key is generated, and StartDate is passed on as the caller's string, so its
            // format is whatever the caller supplies.
            DbHelper.Execute("INSERT INTO tblVizitorPursantDetail (GVisitorID, StartDate, DarsadPursant) VALUES (@GVisitorID, @StartDate, @DarsadPursant)", new { GVisitorID, StartDate, DarsadPursant }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByVisitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblVizitorPursantDetail WHERE GVisitorID = @GVisitorID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<VizitorPursantDetailModel> SelectByVizitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The sort uses the StartDate column as stored, so the result order follows that
            // column's database type.
            return DbHelper.Select<VizitorPursantDetailModel>("SELECT * FROM tblVizitorPursantDetail WHERE GVisitorID = @GVisitorID ORDER BY StartDate", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
