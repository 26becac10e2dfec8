/*
 * Stores named rows in tblBabat keyed by GBabatID through DbHelper, binding the model's properties
 * to same-named parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class BabatDAL
    {
        public static Guid Insert(BabatModel Babat, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Any id already on the model is overwritten, and the caller's object carries the new
            // one after the call.
            Babat.GBabatID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBabat (GBabatID, BabatName) VALUES (@GBabatID, @BabatName)", Babat, SqlCon, SqlTran, DatabaseName);
            return Babat.GBabatID;
        }

        public static void Update(BabatModel Babat, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only BabatName can change; an id with no row updates nothing.
            DbHelper.Execute("UPDATE tblBabat SET BabatName = @BabatName WHERE GBabatID = @GBabatID", Babat, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GBabatID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Deletes by id alone; rows in other tables that refer to it are not touched here.
            DbHelper.Execute("DELETE FROM tblBabat WHERE GBabatID = @GBabatID", new { GBabatID }, SqlCon, SqlTran, DatabaseName);
        }

        public static BabatModel Select(Guid GBabatID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<BabatModel>("SELECT * FROM tblBabat WHERE GBabatID = @GBabatID", new { GBabatID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<BabatModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<BabatModel>("SELECT * FROM tblBabat ORDER BY BabatName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
