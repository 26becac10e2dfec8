/*
 * Records, finds and removes the loyalty-card and wallet amounts a document took, keyed by the
 * document's GOperID, OperKind and FinancialYear. Insert sends the whole LoyalKardexModel as the
 * parameter object, while the delete and the lookup match on those three keys together.
 */
using System;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Loyalty-card and wallet credit a receipt takes (one row per receipt).
    public static class LoyalKardexDAL
    {
        public static Guid Insert(LoyalKardexModel LoyalKardex, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every insert gets a fresh Guid, even when the model already has one, and the model
            // is updated with it before the statement runs.
            LoyalKardex.GLoyalKardexID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblLoyalKardex (GLoyalKardexID, CustomerLoyalCardID, GOperID, OperKind, FinancialYear, LoyalPriceSadere, WalletPriceSadere, TotalPrice, LkDesc, GLoyalPayAccID, " +
                "GLoyalPayTafzilID, GLoyalPayTafzilID5, GLoyalPayTafzilID6) VALUES (@GLoyalKardexID, @CustomerLoyalCardID, @GOperID, @OperKind, @FinancialYear, @LoyalPriceSadere, @WalletPriceSadere, " +
                "@TotalPrice, @LkDesc, @GLoyalPayAccID, @GLoyalPayTafzilID, @GLoyalPayTafzilID5, @GLoyalPayTafzilID6)", LoyalKardex, SqlCon, SqlTran, DatabaseName);
            return LoyalKardex.GLoyalKardexID;
        }

        // The document's row whichever card it was taken from.
        public static void DeleteByGOperID(Guid GOperID, byte OperKind, int FinancialYear, Guid CustomerLoyalCardID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // All three keys must match. The same GOperID under another OperKind or FinancialYear
            // is a different row and is left alone.
            DbHelper.Execute("DELETE FROM tblLoyalKardex WHERE GOperID = @GOperID AND OperKind = @OperKind AND FinancialYear = @FinancialYear", new { GOperID, OperKind, FinancialYear },
                SqlCon, SqlTran, DatabaseName);
        }

        // An empty row when the document took no loyalty credit.
        public static LoyalKardexModel SelectByGOperID(Guid GOperID, byte OperKind, int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Because of the ?? fallback, callers always get an object back, so a missing row
            // can't be told apart by a null check.
            return DbHelper.SelectOne<LoyalKardexModel>("SELECT * FROM tblLoyalKardex WHERE GOperID = @GOperID AND OperKind = @OperKind AND FinancialYear = @FinancialYear",
                new { GOperID, OperKind, FinancialYear }, SqlCon, SqlTran, DatabaseName) ?? new LoyalKardexModel();
        }
    }
}
