/*
 * Keeps each project record paired with a sub-detail entry under a given GDetailID. Insert, Update
 * and Delete each open one connection and transaction and pass the same conn and tran to every DAL
 * call. They commit at the end, and on any exception they roll back, close and rethrow, so the
 * sub-detail, user-access and project rows change together or not at all. The read methods forward
 * straight to ProjectInfoDAL with DatabaseName and open no transaction here.
 */
using JalnovoAccData;
using JalnovoAccModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;

namespace ZalnoNix
{
    /// <summary>
    /// Business operations for ProjectInfo objects.
    /// </summary>
    [DataObject]
    public class ProjectInfoBLL
    {
        public Guid Insert(ProjectInfoModel ProjectInfo, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            Guid result = Guid.Empty;
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tran = conn.BeginTransaction();
            try
            {

                // Guid.Empty is passed as the existing sub-detail id, where Update passes
                // ProjectInfo.GSubDetailID instead. ProjectInfoCode and ProjectInfoName go in as
                // the sub-detail's code and name.
                Guid GSubDetailID = SubDetailGroupDAL.UpdateOrInsert( GDetailID, Guid.Empty, ProjectInfo.ProjectInfoCode, ProjectInfo.ProjectInfoName,
                                                                       "توسط سیستم", ProjectInfo.GCompanyID, "1", conn, tran, DatabaseName);

                // An empty id aborts the insert. The throw lands in the catch below, which rolls
                // back anything written so far.
                if (GSubDetailID == Guid.Empty)
                    throw new Exception("امکان تعریف پروژه امکان پذیر نمی باشید.");

                UserAccessDAL.SubDetailUserDAL.InsertByGDetailID(GSubDetailID, GDetailID, conn, tran, DatabaseName);
                // Uses the GSubDetailID just obtained, so this call must follow UpdateOrInsert.
                // Its Guid becomes the method's result, which is returned only after the commit
                // succeeds.
                result = ProjectInfoDAL.Insert(ProjectInfo.ProjectInfoCode, ProjectInfo.ProjectInfoName, GSubDetailID,
                                                ProjectInfo.KarfarmaName, ProjectInfo.NazerTarh, ProjectInfo.Moshaver
                                                , ProjectInfo.FromDate, ProjectInfo.ToDate, ProjectInfo.ProjectPrice, ProjectInfo.GharardadNo
                                                , ProjectInfo.pDescription, ProjectInfo.GCompanyID, conn, tran, DatabaseName);
                tran.Commit();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
            }
            catch
            {
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
            return result;
        }

        public ProjectInfoModel Select(ProjectInfoModel projectinfoModel, string DatabaseName = "")
        {
            // A null model throws NullReferenceException before the DAL is called. Only
            // GProjectInfoID is read from it.
            return ProjectInfoDAL.Select(projectinfoModel.GProjectInfoID, DatabaseName: DatabaseName);
        }

        public ProjectInfoModel Select(Guid gProjectinfoID, string DatabaseName = "")
        {
            return ProjectInfoDAL.Select(gProjectinfoID, DatabaseName: DatabaseName);
        }

        public List<ProjectInfoModel> SelectAll(Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            return ProjectInfoDAL.SelectAll(GDetailID, GuCode, DatabaseName: DatabaseName);
        }

        public void Update(ProjectInfoModel ProjectInfo, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tran = conn.BeginTransaction();

            try
            {
                // The returned id replaces ProjectInfo.GSubDetailID. The user-access call and
                // ProjectInfoDAL.Update both read that new value, so all three stay linked to the
                // same sub-detail.
                ProjectInfo.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, ProjectInfo.GSubDetailID, ProjectInfo.ProjectInfoCode, ProjectInfo.ProjectInfoName,
                                                                             "توسط سیستم", ProjectInfo.GCompanyID, "1", conn, tran, DatabaseName);
                UserAccessDAL.SubDetailUserDAL.InsertByGDetailID(ProjectInfo.GSubDetailID, GDetailID, conn, tran, DatabaseName);
                ProjectInfoDAL.Update(ProjectInfo.GProjectInfoID, ProjectInfo.ProjectInfoCode, ProjectInfo.ProjectInfoName, ProjectInfo.GSubDetailID,
                                      ProjectInfo.KarfarmaName, ProjectInfo.NazerTarh, ProjectInfo.Moshaver
                                      , ProjectInfo.FromDate, ProjectInfo.ToDate, ProjectInfo.ProjectPrice, ProjectInfo.GharardadNo
                                      , ProjectInfo.pDescription, conn, tran, DatabaseName);
                tran.Commit();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
            }
            catch
            {
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
        }

        public void Delete(ProjectInfoModel projectinfoModel, string DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction tran = conn.BeginTransaction();

            try
            {
                // The sub-detail and project rows are removed in one transaction, so a failure in
                // either leaves both in place.
                SubDetailGroupDAL.Delete(projectinfoModel.GSubDetailID, conn, tran, DatabaseName);
                ProjectInfoDAL.Delete(projectinfoModel.GProjectInfoID, conn, tran, DatabaseName);
                tran.Commit();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
            }
            catch
            {
                tran.Rollback();
                tran = null;
                DorsanexConnectionManager.CloseConnection(conn, tran);
                throw;
            }
        }

        /// <summary>
        /// Passes both the record's own id and the code to ProjectInfoDAL.TekrarProjectInfoCode and
        /// returns its Boolean unchanged.
        /// </summary>
        public Boolean TekrarProjectInfoCode(Guid GProjectInfoID, string ProjectInfoCode, string DatabaseName = "")
        {
            return ProjectInfoDAL.TekrarProjectInfoCode(GProjectInfoID, ProjectInfoCode, DatabaseName: DatabaseName);
        }

        public string MaxSubDetailCode(DetailGroupModel DetailGroup, string DatabaseName = "")
        {
            return ProjectInfoDAL.MaxSubDetailCode(DetailGroup, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Returns whatever ProjectInfoDAL.SelectAllProjectInfo yields, typed only as object.
        /// </summary>
        public object SelectAllProject(Guid GuCode, string DatabaseName = "")
        {
            return ProjectInfoDAL.SelectAllProjectInfo(GuCode, DatabaseName: DatabaseName);
        }
    }
}
