/*
 * Keeps project records in tblProjectInfo, each tied to a sub-detail account by GSubDetailID and
 * holding its client, supervisor, consultant, dates, price and contract number. Insert and Update
 * take the fields as separate arguments and wrap them in an anonymous parameter object.
 * TekrarProjectInfoCode checks whether a code is already taken before a save. MaxSubDetailCode
 * passes straight through to SubDetailGroupDAL.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class ProjectInfoDAL
    {
        public static Guid Insert(string ProjectInfoCode, string ProjectInfoName, Guid GSubDetailID, string KarfarmaName, string NazerTarh, string Moshaver, string FromDate, string ToDate,
            decimal ProjectPrice, string GharardadNo, string pDescription, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GProjectInfoID = Guid.NewGuid();
            // GCompanyID is written only here; Update has no such column, so a project's company
            // stays as it was first saved.
            DbHelper.Execute("INSERT INTO tblProjectInfo (GProjectInfoID, ProjectInfoCode, ProjectInfoName, GSubDetailID, KarfarmaName, NazerTarh, Moshaver, FromDate, ToDate, ProjectPrice, GharardadNo, pDescription, GCompanyID) " +
                "VALUES (@GProjectInfoID, @ProjectInfoCode, @ProjectInfoName, @GSubDetailID, @KarfarmaName, @NazerTarh, @Moshaver, @FromDate, @ToDate, @ProjectPrice, @GharardadNo, @pDescription, @GCompanyID)",
                new { GProjectInfoID, ProjectInfoCode, ProjectInfoName, GSubDetailID, KarfarmaName, NazerTarh, Moshaver, FromDate, ToDate, ProjectPrice, GharardadNo, pDescription, GCompanyID },
                SqlCon, SqlTran, DatabaseName);
            return GProjectInfoID;
        }

        public static void Update(Guid GProjectInfoID, string ProjectInfoCode, string ProjectInfoName, Guid GSubDetailID, string KarfarmaName, string NazerTarh, string Moshaver, string FromDate,
            string ToDate, decimal ProjectPrice, string GharardadNo, string pDescription, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The row is found by GProjectInfoID. Every column except the id and GCompanyID is
            // overwritten, including with null strings.
            DbHelper.Execute("UPDATE tblProjectInfo SET ProjectInfoCode = @ProjectInfoCode, ProjectInfoName = @ProjectInfoName, GSubDetailID = @GSubDetailID, KarfarmaName = @KarfarmaName, " +
                "NazerTarh = @NazerTarh, Moshaver = @Moshaver, FromDate = @FromDate, ToDate = @ToDate, ProjectPrice = @ProjectPrice, GharardadNo = @GharardadNo, pDescription = @pDescription " +
                "WHERE GProjectInfoID = @GProjectInfoID",
                new { GProjectInfoID, ProjectInfoCode, ProjectInfoName, GSubDetailID, KarfarmaName, NazerTarh, Moshaver, FromDate, ToDate, ProjectPrice, GharardadNo, pDescription },
                SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GProjectInfoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblProjectInfo WHERE GProjectInfoID = @GProjectInfoID", new { GProjectInfoID }, SqlCon, SqlTran, DatabaseName);
        }

        public static ProjectInfoModel Select(Guid GProjectInfoID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<ProjectInfoModel>("SELECT * FROM tblProjectInfo WHERE GProjectInfoID = @GProjectInfoID", new { GProjectInfoID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ProjectInfoModel> SelectAll(Guid GDetailID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The inner JOIN keeps only projects whose sub-detail belongs to detail group
            // GDetailID. A project whose GSubDetailID matches no tblSubDetailGroup row never
            // appears here.
            return DbHelper.Select<ProjectInfoModel>("SELECT p.* FROM tblProjectInfo p JOIN tblSubDetailGroup s ON s.GSubDetailID = p.GSubDetailID WHERE s.GDetailID = @GDetailID " +
                "ORDER BY p.ProjectInfoCode", new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ProjectInfoModel> SelectAllProjectInfo(Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns every project, across all companies and detail groups, ordered by code.
            return DbHelper.Select<ProjectInfoModel>("SELECT * FROM tblProjectInfo ORDER BY ProjectInfoCode", null, SqlCon, SqlTran, DatabaseName);
        }

        public static bool TekrarProjectInfoCode(Guid GProjectInfoID, string ProjectInfoCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Counts other projects with the same code, leaving out the row whose id is
            // GProjectInfoID, so a saved project isn't flagged against itself. For example, if
            // project A uses "P1", checking A gives false and checking B gives true.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblProjectInfo WHERE ProjectInfoCode = @ProjectInfoCode AND GProjectInfoID <> @GProjectInfoID",
                new { GProjectInfoID, ProjectInfoCode }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        public static string MaxSubDetailCode(DetailGroupModel DetailGroup, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The next sub-detail code comes from SubDetailGroupDAL, which keeps project codes in
            // step with the sub-detail accounts they hang on.
            return SubDetailGroupDAL.MaxSubDetailCode(DetailGroup, SqlCon, SqlTran, DatabaseName);
        }
    }
}
