/*
 * Keeps the accounts that belong to each report group in tblReportGroupDetail, one row per GAccID.
 * Rows are added one at a time and can be removed singly or for a whole group, and a group's rows
 * are read back by its id.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class ReportGroupDetailDAL
    {
        /// <summary>
        /// Only GAccID is taken from the model, and the group id comes from the argument. The new
        /// id is returned but not written back to Detail.
        /// </summary>
        public static Guid Insert(Guid GReportGroupID, ReportGroupDetailModel Detail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GReportGroupDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblReportGroupDetail (GReportGroupDetailID, GReportGroupID, GAccID) VALUES (@GReportGroupDetailID, @GReportGroupID, @GAccID)",
                new { GReportGroupDetailID, GReportGroupID, Detail.GAccID }, SqlCon, SqlTran, DatabaseName);
            return GReportGroupDetailID;
        }

        public static void Delete(Guid GReportGroupDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblReportGroupDetail WHERE GReportGroupDetailID = @GReportGroupDetailID", new { GReportGroupDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByReportGroupID(Guid GReportGroupID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Clears all of a group's accounts in one statement. After this, Insert can write the
            // group's list again from nothing.
            DbHelper.Execute("DELETE FROM tblReportGroupDetail WHERE GReportGroupID = @GReportGroupID", new { GReportGroupID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ReportGroupDetailModel> SelectByReportGroupID(Guid GReportGroupID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // There is no ORDER BY, so the accounts come back in whatever order the server
            // returns.
            return DbHelper.Select<ReportGroupDetailModel>("SELECT * FROM tblReportGroupDetail WHERE GReportGroupID = @GReportGroupID", new { GReportGroupID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
