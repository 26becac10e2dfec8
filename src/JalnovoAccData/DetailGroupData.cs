/*
 * Keeps detail-account groups in tblDetailGroup, each with a range of sub-detail codes stored as
 * text, and checks ranges against each other. CheckTadakholeCode reads every group through
 * SelectAll and compares the ranges as numbers, leaving out the group with the given id, so an
 * edited group is not compared with its own stored range. InsertToOtherDB copies chosen groups to
 * another database by id.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DORSANEX.CommonLibrary;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class DetailGroupData
    {
        public static Guid Insert(string DetailName, string MinSubDetailCode, string MaxSubDetailCode, string Description, byte GroupTypeCode, Guid GCompanyID,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblDetailGroup (GDetailID, DetailName, MinSubDetailCode, MaxSubDetailCode, Description, GroupTypeCode, GCompanyID) " +
                "VALUES (@GDetailID, @DetailName, @MinSubDetailCode, @MaxSubDetailCode, @Description, @GroupTypeCode, @GCompanyID)",
                new { GDetailID, DetailName, MinSubDetailCode, MaxSubDetailCode, Description, GroupTypeCode, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GDetailID;
        }

        public static void Update(Guid GDetailID, string DetailName, string MinSubDetailCode, string MaxSubDetailCode, string Description, byte GroupTypeCode,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // GCompanyID is written only on insert and is not changed here.
            DbHelper.Execute("UPDATE tblDetailGroup SET DetailName = @DetailName, MinSubDetailCode = @MinSubDetailCode, MaxSubDetailCode = @MaxSubDetailCode, " +
                "Description = @Description, GroupTypeCode = @GroupTypeCode WHERE GDetailID = @GDetailID",
                new { GDetailID, DetailName, MinSubDetailCode, MaxSubDetailCode, Description, GroupTypeCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblDetailGroup WHERE GDetailID = @GDetailID", new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static DetailGroupModel Select(Guid GDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An unknown id gives null.
            return DbHelper.SelectOne<DetailGroupModel>("SELECT * FROM tblDetailGroup WHERE GDetailID = @GDetailID", new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<DetailGroupModel> SelectAll(Guid GuCode = default(Guid), SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every group comes back, in MinSubDetailCode order.
            return DbHelper.Select<DetailGroupModel>("SELECT * FROM tblDetailGroup ORDER BY MinSubDetailCode", null, SqlCon, SqlTran, DatabaseName);
        }

        // One error for each other group whose code range [Min, Max] meets the given one; a range whose ends are not numbers (the given one or a group's) meets none.
        public static List<ErrorEntity> CheckTadakholeCode(string MinSubDetailCode, string MaxSubDetailCode, Guid GDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            List<ErrorEntity> errors = new List<ErrorEntity>();
            if (!long.TryParse(MinSubDetailCode, out long min) || !long.TryParse(MaxSubDetailCode, out long max))
                return errors;
            foreach (DetailGroupModel g in SelectAll(GDetailID, SqlCon, SqlTran, DatabaseName))
            {
                // Two ranges meet when each starts no later than the other ends. Example: 100–199
                // against 150–250 gives 100 <= 250 and 150 <= 199, an overlap reported with ECode
                // "150 - 250"; against 200–300, 200 <= 199 fails, so none; 100–199 and 199–300
                // share an end and still overlap.
                if (g.GDetailID != GDetailID && long.TryParse(g.MinSubDetailCode, out long gMin) && long.TryParse(g.MaxSubDetailCode, out long gMax) && min <= gMax && gMin <= max)
                    errors.Add(new ErrorEntity
                    {
                        ECode = g.MinSubDetailCode + " - " + g.MaxSubDetailCode,
                        EName = g.DetailName,
                        EDesc = "محدوده کد با محدوده کد گروه تفصیلی " + g.DetailName + " تداخل دارد"
                    });
            }
            return errors;
        }

        public static void InsertToOtherDB(List<DetailGroupModel> LstDetailGroup, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Groups already at the destination are skipped; an empty list copies nothing.
            DbHelper.CopyToOtherDB("tblDetailGroup", "GDetailID", "GDetailID IN (" + DbHelper.InList(LstDetailGroup.Select(m => m.GDetailID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
