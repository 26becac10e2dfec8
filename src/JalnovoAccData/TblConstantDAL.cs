/*
 * Keeps tblConstant rows, each a set of text fields tied to a GCompanyID and keyed by cID. Insert
 * creates the key, Update and Delete find rows by it, and Select and SelectAll read rows back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TblConstantDAL
    {
        /// <summary>
        /// The caller passes no key; a new cID is created here and returned.
        /// </summary>
        public static Guid Insert(string genno, string workno, string workname, string bossname, string addr, string actkind, string taxfield, string city, string gendate, string genplace, string tel, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid cID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblConstant (cID, genno, workno, workname, bossname, addr, actkind, taxfield, city, gendate, genplace, tel, GCompanyID) VALUES (@cID, @genno, @workno, @workname, @bossname, @addr, @actkind, @taxfield, @city, @gendate, @genplace, @tel, @GCompanyID)",
                new { cID, genno, workno, workname, bossname, addr, actkind, taxfield, city, gendate, genplace, tel, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return cID;
        }

        /// <summary>
        /// Overwrites every text field of the row with the given values. GCompanyID is not in the
        /// SET list, so it keeps the value it was inserted with.
        /// </summary>
        public static void Update(Guid cID, string genno, string workno, string workname, string bossname, string addr, string actkind, string taxfield, string city, string gendate, string genplace, string tel, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblConstant SET genno = @genno, workno = @workno, workname = @workname, bossname = @bossname, addr = @addr, actkind = @actkind, taxfield = @taxfield, city = @city, gendate = @gendate, genplace = @genplace, tel = @tel WHERE cID = @cID",
                new { cID, genno, workno, workname, bossname, addr, actkind, taxfield, city, gendate, genplace, tel }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid cID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblConstant WHERE cID = @cID", new { cID }, SqlCon, SqlTran, DatabaseName);
        }

        public static TblConstantModel Select(Guid cID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<TblConstantModel>("SELECT * FROM tblConstant WHERE cID = @cID", new { cID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns all rows, sorted by workname.
        /// </summary>
        public static List<TblConstantModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TblConstantModel>("SELECT * FROM tblConstant ORDER BY workname", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
