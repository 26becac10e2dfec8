/*
 * Stores how the cheques of one transfer operation (GTransChkdMaster) were cashed: the amounts
 * sent to a cash box, a bank account and petty cash, plus the fee and the accounts it is posted
 * to. The model holds the cash box, bank account and petty cash as nested objects, so Insert
 * flattens them into id columns. The delete and the lookup work by the master id, and
 * InsertInOtherDB copies the row to another database by its own id.
 */
using System;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // How received cheques cashed in one operation were paid out: to a cash box, a bank account, petty cash, and the fee.
    public static class PassChkdDAL
    {
        public static Guid Insert(PassChkdModel PassChkd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An id the caller set beforehand is kept. Only Guid.Empty is replaced with a new one.
            if (PassChkd.GPassChkdID == Guid.Empty)
                PassChkd.GPassChkdID = Guid.NewGuid();
            // The parameter object is built by hand because the model holds Cash, AccountNo and
            // Tankhah as objects. The ?. operator gives a null id when one of them is missing, for
            // example when nothing was paid to petty cash.
            DbHelper.Execute("INSERT INTO tblPassChkd (GPassChkdID, GTransChkdMasterID, CashPrice, GCashID, BankPrice, FishNo, GAccountId, TankhahPrice, GTankhahID, KarmozdPrice, GKarmozdAccID, " +
                "GKarmozdTafzilID, GKarmozdTafzilID5, GKarmozdTafzilID6) VALUES (@GPassChkdID, @GTransChkdMasterID, @CashPrice, @GCashID, @BankPrice, @FishNo, @GAccountId, @TankhahPrice, @GTankhahID, " +
                "@KarmozdPrice, @GKarmozdAccID, @GKarmozdTafzilID, @GKarmozdTafzilID5, @GKarmozdTafzilID6)",
                new
                {
                    PassChkd.GPassChkdID, PassChkd.GTransChkdMasterID, PassChkd.CashPrice, GCashID = PassChkd.Cash?.GCashID, PassChkd.BankPrice, PassChkd.FishNo, GAccountId = PassChkd.AccountNo?.GAccountId,
                    PassChkd.TankhahPrice, GTankhahID = PassChkd.Tankhah?.GTankhahID, PassChkd.KarmozdPrice, PassChkd.GKarmozdAccID, PassChkd.GKarmozdTafzilID, PassChkd.GKarmozdTafzilID5, PassChkd.GKarmozdTafzilID6
                }, SqlCon, SqlTran, DatabaseName);
            return PassChkd.GPassChkdID;
        }

        public static void DeleteByTransChkdMasterId(Guid GTransChkdMasterID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Removes every pass row of the master, not just one.
            DbHelper.Execute("DELETE FROM tblPassChkd WHERE GTransChkdMasterID = @GTransChkdMasterID", new { GTransChkdMasterID }, SqlCon, SqlTran, DatabaseName);
        }

        public static PassChkdModel SelectByTransChkdMasterId(Guid GTransChkdMasterID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The lookup goes by the master id, not GPassChkdID, so callers need only the
            // operation they are handling.
            return DbHelper.SelectOne<PassChkdModel>("SELECT * FROM tblPassChkd WHERE GTransChkdMasterID = @GTransChkdMasterID", new { GTransChkdMasterID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(PassChkdModel PassChkd, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Passing null copies nothing, so callers can hand over the result of a lookup that
            // found no row.
            if (PassChkd != null)
                DbHelper.CopyToOtherDB("tblPassChkd", "GPassChkdID", "GPassChkdID = " + DbHelper.InList(new[] { PassChkd.GPassChkdID }), DestinationSqlConnectionString, DatabaseName);
        }
    }
}
