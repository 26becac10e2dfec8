/*
 * Looks up one tblKartkhan row by its GKartkhanID through DbHelper.SelectOne, passing the caller's
 * optional connection, transaction and database name straight through.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class KartkhanDAL
    {
        public static KartkhanModel Select(Guid GKartkhanID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<KartkhanModel>("SELECT * FROM tblKartkhan WHERE GKartkhanID = @GKartkhanID", new { GKartkhanID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
