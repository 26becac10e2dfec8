using System;
using System.Data.SqlClient;
using JalnovoAccData;

namespace UserAccessDAL
{
    public static class SubDetailUserDAL
    {
        // Gives the detail account to every user who has access to its detail group, once.
        public static void InsertByGDetailID(Guid GSubDetailID, Guid GDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("INSERT INTO tblSubDetailUser (GSubDetailID, GUserID) SELECT @GSubDetailID, du.GUserID FROM tblDetailGroupUser du WHERE du.GDetailID = @GDetailID " +
                "AND NOT EXISTS (SELECT 1 FROM tblSubDetailUser su WHERE su.GSubDetailID = @GSubDetailID AND su.GUserID = du.GUserID)",
                new { GSubDetailID, GDetailID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
