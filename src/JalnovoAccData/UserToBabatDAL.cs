/*
 * Maintains tblUserToBabat rows that link a GuCode to a GBabatID. It can insert a link under a
 * fresh key, delete a link by that key, list the links of one GBabatID, or fetch every link joined
 * to its BabatName as a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class UserToBabatDAL
    {
        public static Guid Insert(UserToBabatModel UserToBabat, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The key is set on the passed model, which DbHelper then reads for all three
            // parameters; the same Guid is returned.
            UserToBabat.GUserToBabatID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblUserToBabat (GUserToBabatID, GuCode, GBabatID) VALUES (@GUserToBabatID, @GuCode, @GBabatID)", UserToBabat, SqlCon, SqlTran, DatabaseName);
            return UserToBabat.GUserToBabatID;
        }

        public static void Delete(Guid GUserToBabatID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblUserToBabat WHERE GUserToBabatID = @GUserToBabatID", new { GUserToBabatID }, SqlCon, SqlTran, DatabaseName);
        }

        // The users given the purpose.
        public static List<UserToBabatModel> SelectAll(Guid GBabatID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<UserToBabatModel>("SELECT * FROM tblUserToBabat WHERE GBabatID = @GBabatID", new { GBabatID }, SqlCon, SqlTran, DatabaseName);
        }

        public static DataSet SelectAllByDataSet(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The inner JOIN leaves out links whose GBabatID has no tblBabat row. Ordering by
            // BabatName keeps links with the same name next to each other.
            return DbHelper.SelectDataSet("SELECT u.GUserToBabatID, u.GuCode, u.GBabatID, b.BabatName FROM tblUserToBabat u JOIN tblBabat b ON b.GBabatID = u.GBabatID ORDER BY b.BabatName",
                null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
