/*
 * Wraps ReportGroupDetailDAL calls for single detail rows and exposes a report query, each passing
 * an optional database name to the data layer. Insert and Delete run inside a TransactionScope
 * with null connection and transaction arguments, and Delete first consults CanDelete.
 */
using JalnovoAccModel;
using JalnovoAccData;

using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;

namespace ZalnoNix
{
    [DataObject]
    public class ReportGroupDetailBLL
    {
        public ReportGroupDetailBLL()
        {
        }

        public Guid Insert(ReportGroupDetailModel reportgroupdetailModel, String DatabaseName = "")
        {
            Guid GCode = new Guid();
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // The parent id is read from the detail model's own GReportGroupID, so it must
                    // be set before the call. GCode starts as Guid.Empty and takes the id the DAL
                    // returns.
                    GCode = ReportGroupDetailDAL.Insert(reportgroupdetailModel.GReportGroupID,reportgroupdetailModel,null ,null, DatabaseName);
                    scope.Complete();
                }
            }
            catch (Exception E)
            {
                throw ;
            }
            return GCode;
        }

        private bool CanDelete(ReportGroupDetailModel reportgroupdetailModel, String DatabaseName = "")
        {
            // Always true, so Delete always reaches the DAL call.
            return true;
        }

        public DataSet SelectReport(List<ReportGroupModel> lst , int FinancialYear, String fromDate, String toDate, Guid GuCode , String DatabaseName = "")
        {
            // Delegates to ReportGroupDAL, not the detail DAL, and passes the group list,
            // financial year, date strings and GuCode unchanged.
            return ReportGroupDAL.SelectReport(lst, FinancialYear, fromDate, toDate, GuCode, null, null, DatabaseName);
        }

        public void Delete(ReportGroupDetailModel reportgroupdetailModel, String DatabaseName = "")
        {
            if (!CanDelete(reportgroupdetailModel , DatabaseName))
                return;
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // Deletes one detail row by its own GReportGroupDetailID, not by group.
                    ReportGroupDetailDAL.Delete(reportgroupdetailModel.GReportGroupDetailID, null,null, DatabaseName);
                    scope.Complete();
                }
            }
            catch (Exception E)
            {
                throw ;
            }
        }

        public List<ReportGroupDetailModel> SelectByReportGroupID(Guid GreportGroupID, String DatabaseName = "")
        {
            return ReportGroupDetailDAL.SelectByReportGroupID(GreportGroupID, null, null, DatabaseName);
        }
    }
}
