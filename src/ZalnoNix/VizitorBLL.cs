/*
 * Maintains a visitor record along with its SubDetailGroup entry and its Visitor2Kala,
 * VizitorPursantDetail, VisitorToCustomer and VizitorToRoute rows. Insert and Update first create
 * or update the sub-detail entry and take its ID back onto the model. They then write the visitor
 * and its lists on one connection and transaction, committed or rolled back as a whole. Delete
 * first asks CanDelete whether six sale-related tables still refer to the visitor and refuses if
 * any does. SelectFull loads the visitor and all four lists without a transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;
using UserAccessDAL;

namespace ZalnoNix
{
    [DataObject]
    public class VizitorBLL
    {
        public VizitorBLL()
        { }

        /// <summary>
        /// Returns the new visitor ID from VizitorDAL.Insert, and every list row is attached to it.
        /// UpdateOrInsert must run first, because its returned sub-detail ID is written onto the
        /// model and passed to both SubDetailUserDAL and VizitorDAL.Insert. Empty lists add no
        /// rows; a failure anywhere rolls back the sub-detail change too.
        /// </summary>
        public Guid Insert(VizitorModel Vizitor, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            Guid retVal;
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                // UpdateOrInsert receives the model's current GSubDetailID and returns the ID to
                // keep, which replaces the one on the model; the fixed text and "1" are passed
                // through unchanged.
                Vizitor.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, Vizitor.GSubDetailID, Vizitor.VizitorCode, Vizitor.VizitorName, "تعریف بازاریاب", Vizitor.GCompanyID, "1", SqlCon, SqlTran, DatabaseName);
                SubDetailUserDAL.InsertByGDetailID(Vizitor.GSubDetailID, GDetailID, SqlCon, SqlTran, DatabaseName);
                retVal = VizitorDAL.Insert(Vizitor.VizitorCode, Vizitor.VizitorName, Vizitor.GSubDetailID, Vizitor.Vasighe, Vizitor.Mobile, Vizitor.Fax, Vizitor.Phone, Vizitor.Address, Vizitor.GCompanyID, Vizitor.Active, SqlCon, SqlTran, DatabaseName);
                foreach (Visitor2KalaModel item in Vizitor.lstVisitor2Kala)
                {
                    Visitor2KalaDAL.Insert(retVal, item.GKalaID, SqlCon, SqlTran, DatabaseName);
                }
                foreach (VizitorPursantDetailModel item in Vizitor.lstVizitorPursantDetail)
                {
                    VizitorPursantDetailDAL.Insert(retVal, item.StartDate, item.DarsadPursant, SqlCon, SqlTran, DatabaseName);
                }
                foreach (VisitorToCustomerModel item in Vizitor.lstVisitorToCustomer)
                {
                    VisitorToCustomerDAL.Insert(retVal, item.GCustomerID, SqlCon, SqlTran, DatabaseName);
                }
                foreach (VizitorToRouteModel item in Vizitor.lstVizitorToRoute)
                {
                    // VizitorToRouteDAL.Insert takes the route ID first and the visitor ID second,
                    // unlike the other link inserts.
                    VizitorToRouteDAL.Insert(item.GRouteID, retVal,  SqlCon, SqlTran, DatabaseName);
                }
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
            catch (Exception)
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Only GSubDetailID of the argument is used. The parameter is reassigned to the visitor
        /// loaded for that sub-detail, so the caller's object is left as it was and the loaded one
        /// is returned. The four lists are filled by the loaded GVisitorID, each read separately
        /// with no transaction.
        /// </summary>
        public VizitorModel SelectFull(VizitorModel vizitorModel, string DatabaseName = "")
        {
            vizitorModel = VizitorDAL.SelectBySubDetailID(vizitorModel.GSubDetailID, null, null, DatabaseName);
            vizitorModel.lstVisitor2Kala = Visitor2KalaDAL.SelectByVizitorID(vizitorModel.GVisitorID, null, null, DatabaseName);
            vizitorModel.lstVisitorToCustomer = VisitorToCustomerDAL.SelectByVizitorID(vizitorModel.GVisitorID, null, null, DatabaseName);
            vizitorModel.lstVizitorPursantDetail = VizitorPursantDetailDAL.SelectByVizitorID(vizitorModel.GVisitorID, null, null, DatabaseName);
            vizitorModel.lstVizitorToRoute = VizitorToRouteDAL.SelectByVizitorID(vizitorModel.GVisitorID, null, null, DatabaseName);
            return vizitorModel;
        }

        /// <summary>
        /// Keeps the visitor's ID and rewrites its lists by delete-then-insert, one list at a time.
        /// Each list in the model becomes the complete new set, and an empty list clears that kind
        /// of link. As in Insert, the sub-detail entry is updated or created first and its ID
        /// written back before VizitorDAL.Update uses it.
        /// </summary>
        public void Update(VizitorModel Vizitor, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                Vizitor.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, Vizitor.GSubDetailID, Vizitor.VizitorCode, Vizitor.VizitorName, "تعریف بازاریاب", Vizitor.GCompanyID, "1", SqlCon, SqlTran, DatabaseName);
                SubDetailUserDAL.InsertByGDetailID(Vizitor.GSubDetailID, GDetailID, SqlCon, SqlTran, DatabaseName);
                VizitorDAL.Update(Vizitor.GVisitorID, Vizitor.VizitorCode, Vizitor.VizitorName, Vizitor.GSubDetailID, Vizitor.Vasighe, Vizitor.Mobile, Vizitor.Fax, Vizitor.Phone, Vizitor.Address, Vizitor.Active, SqlCon, SqlTran, DatabaseName);
                Visitor2KalaDAL.DeleteByVisitorID(Vizitor.GVisitorID, SqlCon, SqlTran, DatabaseName);
                foreach (Visitor2KalaModel item in Vizitor.lstVisitor2Kala)
                {
                    Visitor2KalaDAL.Insert(Vizitor.GVisitorID, item.GKalaID, SqlCon, SqlTran, DatabaseName);
                }
                VizitorPursantDetailDAL.DeleteByVisitorID(Vizitor.GVisitorID, SqlCon, SqlTran, DatabaseName);
                foreach (VizitorPursantDetailModel item in Vizitor.lstVizitorPursantDetail)
                {
                    VizitorPursantDetailDAL.Insert(Vizitor.GVisitorID, item.StartDate, item.DarsadPursant, SqlCon, SqlTran, DatabaseName);
                }
                VisitorToCustomerDAL.DeleteByVisitorID(Vizitor.GVisitorID, SqlCon, SqlTran, DatabaseName);
                foreach (VisitorToCustomerModel item in Vizitor.lstVisitorToCustomer)
                {
                    VisitorToCustomerDAL.Insert(Vizitor.GVisitorID, item.GCustomerID, SqlCon, SqlTran, DatabaseName);
                }
                VizitorToRouteDAL.DeleteByVisitorID(Vizitor.GVisitorID, SqlCon, SqlTran, DatabaseName);
                foreach (VizitorToRouteModel item in Vizitor.lstVizitorToRoute)
                {
                    VizitorToRouteDAL.Insert(item.GRouteID, Vizitor.GVisitorID, SqlCon, SqlTran, DatabaseName);
                }
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
            catch (Exception)
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }
        }

        /// <summary>
        /// Returns false at the first of the six tables for which RecordCanDelete returns false,
        /// checking in the order written, and true only if all six return true. Each call names the
        /// table and the GVisitorID column and runs with no connection or transaction.
        /// </summary>
        private bool CanDelete(VizitorModel vizitorModel, string DatabaseName = "")
        {
            if (!(VizitorDAL.RecordCanDelete("CustomerOrderToVisitor", "GVisitorID", vizitorModel.GVisitorID, null, null, DatabaseName)))
                return false;
            if (!(VizitorDAL.RecordCanDelete("PreFactorToVisitor", "GVisitorID", vizitorModel.GVisitorID, null, null, DatabaseName)))
                return false;
            if (!(VizitorDAL.RecordCanDelete("SaleElementToVisitor", "GVisitorID", vizitorModel.GVisitorID, null, null, DatabaseName)))
                return false;
            if (!(VizitorDAL.RecordCanDelete("SaleFactorToVisitor", "GVisitorID", vizitorModel.GVisitorID, null, null, DatabaseName)))
                return false;
            if (!(VizitorDAL.RecordCanDelete("SaleRequestToVisitor", "GVisitorID", vizitorModel.GVisitorID, null, null, DatabaseName)))
                return false;
            if (!(VizitorDAL.RecordCanDelete("SaleReturnFactorToVisitor", "GVisitorID", vizitorModel.GVisitorID, null, null, DatabaseName)))
                return false;
            return true;
        }

        /// <summary>
        /// The check runs before any connection is opened, so a refused delete throws the fixed
        /// message without touching the database. Link rows go first, then the sub-detail entry and
        /// finally the visitor row, all in one transaction that rolls back and rethrows on failure.
        /// </summary>
        public void Delete(VizitorModel vizitorModel, string DatabaseName = "")
        {
            if (!CanDelete(vizitorModel, DatabaseName))
                throw new Exception("امکان حذف بازاریاب وجود ندارد؛ در سفارش، پیش فاکتور، فاکتور یا درخواست فروش به کار رفته است.");
            System.Data.SqlClient.SqlConnection SqlCon = DorsanexConnectionManager.GetConnection(DatabaseName);
            System.Data.SqlClient.SqlTransaction SqlTran = SqlCon.BeginTransaction();
            try
            {
                Visitor2KalaDAL.DeleteByVisitorID(vizitorModel.GVisitorID, SqlCon, SqlTran, DatabaseName);
                VizitorPursantDetailDAL.DeleteByVisitorID(vizitorModel.GVisitorID, SqlCon, SqlTran, DatabaseName);
                VisitorToCustomerDAL.DeleteByVisitorID(vizitorModel.GVisitorID, SqlCon, SqlTran, DatabaseName);
                VizitorToRouteDAL.DeleteByVisitorID(vizitorModel.GVisitorID, SqlCon, SqlTran, DatabaseName);
                SubDetailGroupDAL.Delete(vizitorModel.GSubDetailID, SqlCon, SqlTran, DatabaseName);
                VizitorDAL.Delete(vizitorModel.GVisitorID, SqlCon, SqlTran, DatabaseName);
                SqlTran.Commit();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
            }
            catch (Exception)
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlCon, SqlTran);
                throw;
            }
        }

        /// <summary>
        /// Passes GSubDetailID and GuCode straight to VizitorDAL.SelectAllWithSubDetail with no
        /// connection or transaction.
        /// </summary>
        public List<VizitorModel> SelectAllWithSubDetail(Guid GSubDetailID, Guid GuCode, string DatabaseName = "")
        {
            return VizitorDAL.SelectAllWithSubDetail(GSubDetailID, GuCode, null, null, DatabaseName);
        }
    }
}
