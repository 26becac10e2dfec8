/*
 * Records the card-reader payments of a receipt in tblDaryaftKartKhan and reads them back with the
 * reader's name and terminal number. All of a receipt's payments can be removed together by its id
 * before a new set is written.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // The card-reader payments of a receipt.
    public static class DaryaftKartKhanDAL
    {
        public static Guid Insert(DaryaftKartKhanModel DaryaftKartKhan, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Any id already on the model is replaced, and the new one stays on the model as well
            // as being returned.
            DaryaftKartKhan.DaryaftKartKhanId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblDaryaftKartKhan (DaryaftKartKhanId, GDaryaftId, GKartKhanID, KartkhanPrice, CardNo, TransDate, TransNo) " +
                "VALUES (@DaryaftKartKhanId, @GDaryaftId, @GKartKhanID, @KartkhanPrice, @CardNo, @TransDate, @TransNo)", DaryaftKartKhan, SqlCon, SqlTran, DatabaseName);
            return DaryaftKartKhan.DaryaftKartKhanId;
        }

        public static void DeleteByDaryaftID(Guid GDaryaftID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblDaryaftKartKhan WHERE GDaryaftId = @GDaryaftID", new { GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<DaryaftKartKhanModel> SelectAll(Guid GDaryaftID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Payments whose reader is not in tblKartkhan still appear, with KartKhanName and
            // TerminalNo null; order is by transaction date, then transaction number.
            return DbHelper.Select<DaryaftKartKhanModel>("SELECT d.*, k.KartkhanName AS KartKhanName, k.TerminalNo FROM tblDaryaftKartKhan d LEFT JOIN tblKartkhan k ON k.GKartkhanID = d.GKartKhanID " +
                "WHERE d.GDaryaftId = @GDaryaftID ORDER BY d.TransDate, d.TransNo", new { GDaryaftID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
