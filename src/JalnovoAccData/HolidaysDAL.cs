using System;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    /// <summary>
    /// Holiday dates, each with a description.
    /// </summary>
    public static class HolidaysDAL
    {
        public static Guid Insert(HolidaysModel Holidays, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The new id is set on the caller's model, so the model can go straight to Update
            // afterwards.
            Holidays.HolidaysID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblHolidays (HolidaysID, HolidayDate, Description) VALUES (@HolidaysID, @HolidayDate, @Description)", Holidays, SqlCon, SqlTran, DatabaseName);
            return Holidays.HolidaysID;
        }

        public static void Update(HolidaysModel Holidays, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The row is found by the model's HolidaysID; only the date and description change.
            DbHelper.Execute("UPDATE tblHolidays SET HolidayDate = @HolidayDate, Description = @Description WHERE HolidaysID = @HolidaysID", Holidays, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid HolidaysID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblHolidays WHERE HolidaysID = @HolidaysID", new { HolidaysID }, SqlCon, SqlTran, DatabaseName);
        }

        public static HolidaysModel Select(Guid HolidaysID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns a single holiday, looked up by its id.
            return DbHelper.SelectOne<HolidaysModel>("SELECT * FROM tblHolidays WHERE HolidaysID = @HolidaysID", new { HolidaysID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
