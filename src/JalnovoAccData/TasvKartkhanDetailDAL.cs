/*
 * Inserts, deletes and reads the detail lines of a TasvKartkhan record in tblTasvKartkhanDetail,
 * linked through TasvKartkhanID. There is no update method: lines are only inserted one at a time,
 * deleted all together per parent, or read per parent.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class TasvKartkhanDetailDAL
    {
        /// <summary>
        /// The model's TasvKartkhanDetailID is always overwritten with a new Guid, and that Guid is
        /// returned.
        /// </summary>
        public static Guid Insert(TasvKartkhanDetailModel TasvKartkhanDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            TasvKartkhanDetail.TasvKartkhanDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTasvKartkhanDetail (TasvKartkhanDetailID, TasvKartkhanID, GAccID, GSubDetailID, GSubDetailID5, GSubDetailID6, Price, Description) " +
                "VALUES (@TasvKartkhanDetailID, @TasvKartkhanID, @GAccID, @GSubDetailID, @GSubDetailID5, @GSubDetailID6, @Price, @Description)",
                TasvKartkhanDetail, SqlCon, SqlTran, DatabaseName);
            return TasvKartkhanDetail.TasvKartkhanDetailID;
        }

        public static void DeleteByTasvKartkhanID(Guid TasvKartkhanID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTasvKartkhanDetail WHERE TasvKartkhanID = @TasvKartkhanID", new { TasvKartkhanID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// The query has no ORDER BY, so the order of lines is left to the server.
        /// </summary>
        public static List<TasvKartkhanDetailModel> SelectByTasvKartkhanId(Guid TasvKartkhanID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TasvKartkhanDetailModel>("SELECT * FROM tblTasvKartkhanDetail WHERE TasvKartkhanID = @TasvKartkhanID", new { TasvKartkhanID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
