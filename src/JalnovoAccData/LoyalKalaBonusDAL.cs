/*
 * Stores and reads the bonus rules of tblLoyalKalaBonus, each tied to a GKalaID, a
 * KalaBonusTypeCode and a BonusValue. Insert and Update pass the LoyalKalaBonusModel itself to
 * DbHelper as the parameter object, so each @-name in the SQL has to match a property of the
 * model. SelectAllByDataSet gives the same rows with the bonus type's name joined in, as a
 * DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class LoyalKalaBonusDAL
    {
        public static Guid Insert(LoyalKalaBonusModel LoyalKalaBonus, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Any id already on the model is overwritten with a new Guid. The caller's object is
            // changed in place, so after the call it carries the id that is also returned.
            LoyalKalaBonus.LoyalKalaBonusId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblLoyalKalaBonus (LoyalKalaBonusId, GKalaID, KalaBonusTypeCode, BonusValue) VALUES (@LoyalKalaBonusId, @GKalaID, @KalaBonusTypeCode, @BonusValue)", LoyalKalaBonus, SqlCon, SqlTran, DatabaseName);
            return LoyalKalaBonus.LoyalKalaBonusId;
        }

        public static void Update(LoyalKalaBonusModel LoyalKalaBonus, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The row is found by the model's LoyalKalaBonusId, and every other stored column is
            // overwritten from the model.
            DbHelper.Execute("UPDATE tblLoyalKalaBonus SET GKalaID = @GKalaID, KalaBonusTypeCode = @KalaBonusTypeCode, BonusValue = @BonusValue WHERE LoyalKalaBonusId = @LoyalKalaBonusId", LoyalKalaBonus, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid LoyalKalaBonusId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblLoyalKalaBonus WHERE LoyalKalaBonusId = @LoyalKalaBonusId", new { LoyalKalaBonusId }, SqlCon, SqlTran, DatabaseName);
        }

        public static LoyalKalaBonusModel Select(Guid LoyalKalaBonusId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<LoyalKalaBonusModel>("SELECT * FROM tblLoyalKalaBonus WHERE LoyalKalaBonusId = @LoyalKalaBonusId", new { LoyalKalaBonusId }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<LoyalKalaBonusModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // There is no ORDER BY, so the order of the rows is whatever the server returns.
            return DbHelper.Select<LoyalKalaBonusModel>("SELECT * FROM tblLoyalKalaBonus", null, SqlCon, SqlTran, DatabaseName);
        }

        public static DataSet SelectAllByDataSet(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The LEFT JOIN keeps a bonus whose KalaBonusTypeCode has no row in tblKalaBonusType;
            // such a bonus comes back with KalaBonusTypeName null instead of being dropped.
            return DbHelper.SelectDataSet("SELECT b.LoyalKalaBonusId, b.GKalaID, b.KalaBonusTypeCode, t.KalaBonusTypeName, b.BonusValue FROM tblLoyalKalaBonus b LEFT JOIN tblKalaBonusType t ON t.KalaBonusTypeCode = b.KalaBonusTypeCode", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
