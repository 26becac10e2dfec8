/*
 * Manages payment requests made of a RequestPardakht header and a list of detail lines, and links
 * them back to PreFactorMaster records. Insert, Update, Delete and UpdateStatus each run on one
 * connection and transaction from DorsanexConnectionManager and roll back and rethrow on any
 * failure. The header, the details and the PreFactorMaster status therefore change together.
 * Delete and UpdateStatus both take the GPreFactorMasterId of the last detail line that has one,
 * and set that PreFactorMaster to status 4, stamped with GuCode and
 * AHelper.ToShamsi(DateTime.Now).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;
using BuyAndSale.Data;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    /// <summary>
    /// Summary description for RequestPardakhtBLL
    /// </summary>
    [DataObject]
    public class RequestPardakhtBLL
    {
        public RequestPardakhtBLL()
        {
        }

        /// <summary>
        /// The header id returned by RequestPardakhtDAL.Insert is copied onto each detail line
        /// before that line is inserted, and it is also what the method returns.
        /// </summary>
        public Guid Insert(RequestPardakhtModel RequestPardakht)
        {
            Guid _ret = default(Guid);
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                _ret = RequestPardakhtDAL.Insert(RequestPardakht, SqlConn, SqlTran);
                foreach (var item in RequestPardakht.LstRequestPardakhtDetail)
                {
                    item.RequestPardakhtId = _ret;
                    RequestPardakhtDetailDAL.Insert(item, SqlConn, SqlTran);
                }
                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
            return _ret;
        }
        public RequestPardakhtModel Select(RequestPardakhtModel RequestPardakht)
        {
            // Expects a non-null argument and reads only its RequestPardakhtId. The returned model
            // is a fresh load with its detail list attached.
            RequestPardakhtModel _RequestPardakht = RequestPardakhtDAL.Select(RequestPardakht.RequestPardakhtId);
            _RequestPardakht.LstRequestPardakhtDetail = RequestPardakhtDetailDAL.SelectByRequestPardakhtId(RequestPardakht.RequestPardakhtId);

            return _RequestPardakht;
        }
        public List<RequestPardakhtModel> SelectAll(Guid ParentGuCode, int FinancialYear)
        {
            return RequestPardakhtDAL.SelectAll(ParentGuCode, FinancialYear);
        }
        /// <summary>
        /// Update changes no PreFactorMaster record, unlike Delete and UpdateStatus.
        /// </summary>
        public void Update(RequestPardakhtModel RequestPardakht)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                RequestPardakhtDAL.Update(RequestPardakht, SqlConn, SqlTran);

                // Details are deleted and reinserted under the header id rather than matched, so
                // the passed list becomes the complete set of detail lines.
                RequestPardakhtDetailDAL.DeleteByRequestPardakhtId(RequestPardakht.RequestPardakhtId, SqlConn, SqlTran);
                foreach (var item in RequestPardakht.LstRequestPardakhtDetail)
                {
                    item.RequestPardakhtId = RequestPardakht.RequestPardakhtId;
                    RequestPardakhtDetailDAL.Insert(item, SqlConn, SqlTran);
                }
                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }
        public void Delete(RequestPardakhtModel RequestPardakht, Guid GuCode)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                RequestPardakhtDetailDAL.DeleteByRequestPardakhtId(RequestPardakht.RequestPardakhtId, SqlConn, SqlTran);
                RequestPardakhtDAL.Delete(RequestPardakht.RequestPardakhtId, SqlConn, SqlTran);
                // Unlike UpdateStatus, Delete updates the PreFactorMaster whatever GuCode is,
                // including the default Guid.
                Guid _GPreFackotrMasterId = default(Guid);
                // The last detail with a non-empty GPreFactorMasterId wins: lines carrying ids A,
                // none and B leave B, and only B is updated.
                foreach (var item in RequestPardakht.LstRequestPardakhtDetail)
                    if (item.GPreFactorMasterId != default(Guid)) _GPreFackotrMasterId = item.GPreFactorMasterId;
                if (_GPreFackotrMasterId != default(Guid))
                    PreFactorMasterDAL.UpdateStatus(_GPreFackotrMasterId, 4, GuCode, AHelper.ToShamsi(DateTime.Now), SqlConn, SqlTran);

                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }
        public string SelectNextNo()
        {
            return RequestPardakhtDAL.SelectNextNo();
        }
        /// <summary>
        /// Runs outside any transaction, passing FinancialYear and DatabaseName straight to the
        /// DAL.
        /// </summary>
        public void UpdatePardakhtStatus(int FinancialYear, string DatabaseName = "")
        {
            RequestPardakhtDAL.UpdatePardakhtStatus(FinancialYear, DatabaseName: DatabaseName);
        }
        /// <summary>
        /// Writes the header status and the detail statuses in one transaction. It then updates the
        /// linked PreFactorMaster only when both GuCode and a detail's GPreFactorMasterId are
        /// non-empty, so a caller passing the default GuCode changes only the request.
        /// </summary>
        public void UpdateStatus(RequestPardakhtModel RequestPardakht, Guid GuCode)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                RequestPardakhtDAL.UpdateStatus(RequestPardakht, SqlConn, SqlTran);
                RequestPardakhtDetailDAL.UpdateStatus(RequestPardakht.LstRequestPardakhtDetail, SqlConn, SqlTran);
                Guid _GPreFackotrMasterId = default(Guid);
                foreach (var item in RequestPardakht.LstRequestPardakhtDetail)
                    if (item.GPreFactorMasterId != default(Guid)) _GPreFackotrMasterId = item.GPreFactorMasterId;
                if (GuCode != default(Guid) && _GPreFackotrMasterId != default(Guid))
                    PreFactorMasterDAL.UpdateStatus(_GPreFackotrMasterId, 4, GuCode, AHelper.ToShamsi(DateTime.Now), SqlConn, SqlTran);

                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }

        /// <summary>
        /// The three SelectBy methods look up a request by a linked id and return the DAL's result
        /// as it comes, without loading LstRequestPardakhtDetail here.
        /// </summary>
        public RequestPardakhtModel SelectByGTankhahCostId(Guid GTankhahCostId)
        {
            return RequestPardakhtDAL.SelectByGTankhahCostId(GTankhahCostId);
        }
        public RequestPardakhtModel SelectByGPreFactorMasterId(Guid GPreFactorMasterId)
        {
            return RequestPardakhtDAL.SelectByGPreFactorMasterId(GPreFactorMasterId);
        }
        public RequestPardakhtModel SelectByGRequestBuyId(Guid GRequestBuyId)
        {
            return RequestPardakhtDAL.SelectByGRequestBuyId(GRequestBuyId);
        }
    }
}
