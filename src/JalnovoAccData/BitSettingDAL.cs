/*
 * Keeps rows of SettingBits in tblBitSetting through DbHelper. Insert gives a row a new ID, Update
 * rewrites the bits of an existing row found by that ID, and the two selects read a row back as a
 * model.
 */
using System;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class BitSettingDAL
    {
        public static Guid Insert(BitSettingModel BitSetting, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Sets the ID on the passed model first, so the insert takes both parameters from that
            // one object and the caller keeps the ID.
            BitSetting.BitSettingId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBitSetting (BitSettingId, SettingBits) VALUES (@BitSettingId, @SettingBits)", BitSetting, SqlCon, SqlTran, DatabaseName);
            return BitSetting.BitSettingId;
        }

        public static void Update(BitSettingModel BitSetting, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only SettingBits changes; an ID that matches no row updates nothing.
            DbHelper.Execute("UPDATE tblBitSetting SET SettingBits = @SettingBits WHERE BitSettingId = @BitSettingId", BitSetting, SqlCon, SqlTran, DatabaseName);
        }

        public static BitSettingModel Select(Guid BitSettingId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<BitSettingModel>("SELECT * FROM tblBitSetting WHERE BitSettingId = @BitSettingId", new { BitSettingId }, SqlCon, SqlTran, DatabaseName);
        }

        public static BitSettingModel SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Reads the table without a filter and returns a single model through SelectOne rather
            // than a list.
            return DbHelper.SelectOne<BitSettingModel>("SELECT * FROM tblBitSetting", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
