/*
 * Wraps ReportGroupDAL and ReportGroupDetailDAL calls for report groups, and each method passes an
 * optional database name through to the data layer. Insert, Update and Delete act on the header
 * row only and pass null for the connection and transaction arguments; Insert and Delete also run
 * inside a TransactionScope. The "New" methods take one SqlConnection and one SqlTransaction from
 * DorsanexConnectionManager and run the header and detail writes on them, so those writes commit
 * or roll back together before the connection is closed. SelectNew loads a header and then its
 * detail list in two separate reads.
 */
using JalnovoAccModel;
using JalnovoAccData;

using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Transactions;
namespace ZalnoNix
{
    [DataObject]
    public class ReportGroupBLL
    {
        public ReportGroupBLL()
        {
        }

        public Guid Insert(ReportGroupModel reportgroupModel, String DatabaseName = "")
        {
            // new Guid() is Guid.Empty; it is replaced by the id the DAL returns.
            Guid GCode = new Guid();
            try
            {
                // Complete marks the scope to commit. If the DAL call throws, Complete is skipped,
                // and disposing the scope rolls back any work enlisted in it.
                using (TransactionScope scope = new TransactionScope())
                {
                    GCode = ReportGroupDAL.Insert(reportgroupModel.ReportGroupNo, reportgroupModel.ReportGroupName, reportgroupModel.ReportGroupType, reportgroupModel.GCompanyID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch (Exception E)
            {
                throw ;
            }
            return GCode;
        }

        public ReportGroupModel Select(ReportGroupModel reportgroupModel , String DatabaseName = "")
        {
            // A null model gives null without touching the database. Otherwise only its
            // GReportGroupID is read for the lookup.
            if (reportgroupModel != null)
                return ReportGroupDAL.Select(reportgroupModel.GReportGroupID, null, null, DatabaseName);
            else
                return null;
        }

        public List<ReportGroupModel> SelectAll(String DatabaseName = "")
        {
            return ReportGroupDAL.SelectAll(null, null, DatabaseName);
        }

        public void Update(ReportGroupModel reportgroupModel, String DatabaseName = "")
        {
            try
            {
                // No TransactionScope is used and GCompanyID is not passed, so only the number,
                // name and type are written for the given id. This method makes no detail call.
                ReportGroupDAL.Update(reportgroupModel.GReportGroupID, reportgroupModel.ReportGroupNo, reportgroupModel.ReportGroupName,reportgroupModel.ReportGroupType, null, null, DatabaseName);
            }
            catch (Exception E)
            {
                throw ;
            }
        }

        /// <summary>
        /// Always returns true, so Delete never returns early here.
        /// </summary>
        private bool CanDelete(ReportGroupModel reportgroupModel, String DatabaseName = "")
        {
            return true;
        }

        public void Delete(ReportGroupModel reportgroupModel, String DatabaseName = "")
        {
            if (!CanDelete(reportgroupModel , DatabaseName))
                return;
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // Removes only the header row. DeleteNew also clears the detail rows, in one
                    // transaction.
                    ReportGroupDAL.Delete(reportgroupModel.GReportGroupID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch (Exception E)
            {
                throw ;
            }
        }

        /// <summary>
        /// The passed reference is replaced by the header read by its id, and a second read fills
        /// lstReportGroupDetail. The two reads share no transaction.
        /// </summary>
        public ReportGroupModel SelectNew(ReportGroupModel m_CurrentReportGroup, String DatabaseName = "")
        {
            m_CurrentReportGroup = ReportGroupDAL.Select(m_CurrentReportGroup.GReportGroupID, null, null, DatabaseName);

            m_CurrentReportGroup.lstReportGroupDetail = ReportGroupDetailDAL.SelectByReportGroupID(m_CurrentReportGroup.GReportGroupID, null, null, DatabaseName);
            return m_CurrentReportGroup;

        }

        public string NextCode(string DatabaseName = "")
        {
            return ReportGroupDAL.NextCode(null, null, DatabaseName);
        }
        public Guid InsertNew(ReportGroupModel reportgroupModel , String DatabaseName = "")
        {
            Guid GCode = new Guid();

            // GetConnection and BeginTransaction sit outside the try, so a failure there
            // propagates with no rollback attempt.
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);

            SqlTransaction sqlTran = conn.BeginTransaction();
            try
            {
                    // The header insert must come first because its returned id is the parent key
                    // for every detail insert. For example, three details give one header insert
                    // and three detail inserts, all on sqlTran. A null detail list throws in the
                    // foreach, and the catch then undoes the header insert.
                    GCode = ReportGroupDAL.Insert(reportgroupModel.ReportGroupNo, reportgroupModel.ReportGroupName, reportgroupModel.ReportGroupType, reportgroupModel.GCompanyID, conn, sqlTran, DatabaseName);

                    foreach (ReportGroupDetailModel itemRec in reportgroupModel.lstReportGroupDetail)
                        ReportGroupDetailDAL.Insert(GCode, itemRec, conn, sqlTran, DatabaseName);
                    
                    sqlTran.Commit();
                    // The reference is cleared before CloseConnection, so CloseConnection receives
                    // a null transaction on both paths.
                    sqlTran = null;
                    DorsanexConnectionManager.CloseConnection(conn, sqlTran);
                
            }
            catch (Exception E)
            {
                // Rollback undoes every write made on sqlTran so far; the error is rethrown after
                // the connection is closed.
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(conn, sqlTran);
                throw ;
            }
            return GCode;
        }

        public void UpdateNew(ReportGroupModel ReportGroup , String DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);

            SqlTransaction sqlTran = conn.BeginTransaction();
            try
            {
                ReportGroupDAL.Update(ReportGroup.GReportGroupID, ReportGroup.ReportGroupNo, ReportGroup.ReportGroupName, ReportGroup.ReportGroupType, conn, sqlTran, DatabaseName);
                // Details are replaced wholesale: every existing row for the group is deleted,
                // then each item in lstReportGroupDetail is inserted again under the same id. An
                // empty list leaves the group with no details. A failure restores the old rows
                // through the rollback.
                ReportGroupDetailDAL.DeleteByReportGroupID(ReportGroup.GReportGroupID , conn, sqlTran, DatabaseName);
                foreach (ReportGroupDetailModel itemRec in ReportGroup.lstReportGroupDetail)
                {
                    ReportGroupDetailDAL.Insert(ReportGroup.GReportGroupID, itemRec, conn, sqlTran, DatabaseName);
                }
                sqlTran.Commit();
                sqlTran = null;
                   DorsanexConnectionManager.CloseConnection(conn, sqlTran);

            }
            catch (Exception E)
            {
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(conn, sqlTran);

                throw;
            }
        }

        public void DeleteNew(ReportGroupModel reportgroupModel, String DatabaseName = "")
        {
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);

            SqlTransaction sqlTran = conn.BeginTransaction();
            try
            {
                // Detail rows keyed by the group id are deleted before the header, both on one
                // transaction, so a failure in either step leaves both in place.
                ReportGroupDetailDAL.DeleteByReportGroupID(reportgroupModel.GReportGroupID, conn, sqlTran,DatabaseName);
                ReportGroupDAL.Delete(reportgroupModel.GReportGroupID, conn, sqlTran, DatabaseName);
                sqlTran.Commit();
                sqlTran = null;
                   DorsanexConnectionManager.CloseConnection(conn, sqlTran);

            }
            catch (Exception E)
            {
                sqlTran.Rollback();
                sqlTran = null;
                DorsanexConnectionManager.CloseConnection(conn, sqlTran);
                throw;
            }
        }

        /// <summary>
        /// Forwards the number and the group id together to the DAL check, with no connection or
        /// transaction.
        /// </summary>
        public bool IsDuplicateCode(string ReportGroupNo, Guid GReportGroupID, String DatabaseName = "")
        {
            return ReportGroupDAL.IsDuplicateCode(ReportGroupNo, GReportGroupID, null, null, DatabaseName);
        }

    }

}
