/*
 * Stores and reads check-book records, each a header row plus one detail row per check, through
 * DastehCheckDAL and CheckDetailDAL. Insert and Delete take one connection from
 * DorsanexConnectionManager, open a single transaction on it and pass both to every DAL call, so a
 * header and its details are written or removed together. On any exception they roll back, close
 * the connection and rethrow. The select methods forward straight to DastehCheckDAL with no
 * transaction. Every method passes DatabaseName on unchanged.
 */
#region Using Declaration
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using JalnovoAccData;
using JalnovoAccModel;

#endregion

namespace ZalnoNix
{
    [DataObject]
    public class DastehCheckBLL
    {
        #region Constructor
        public DastehCheckBLL() { }
        #endregion

        #region Private Methods
        #endregion

        #region Public Methods
        public Guid Insert(DastehCheckModel DastehCheck, string DatabaseName = "")
        {
            var cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var sqlTrn = cn.BeginTransaction();

            try
            {
                Guid GCheckID = new Guid();

                // The DAL returns the new header id, and each detail row below takes it as its
                // parent key, so the header has to be inserted before any detail.
                GCheckID = DastehCheckDAL.Insert(DastehCheck.GAccountId, DastehCheck.DasteCheckType, DastehCheck.CreateDate,
                    DastehCheck.CheckType, DastehCheck.SerialFrom, DastehCheck.SerialTo, DastehCheck.Description, DastehCheck.GCompanyID, cn, sqlTrn, DatabaseName);

                // An empty lstCheckDetail stores only the header. A null list throws inside the
                // try, so the header insert is rolled back. Because every detail shares cn and
                // sqlTrn, a failure on the third of five details also undoes the first two and the
                // header.
                foreach (var itemCheckDetail in DastehCheck.lstCheckDetail)
                    CheckDetailDAL.Insert(GCheckID, itemCheckDetail.CheckSerial, itemCheckDetail.GAccountId,
                        itemCheckDetail.CheckDate, itemCheckDetail.CheckPrice, itemCheckDetail.CheckFor,
                        itemCheckDetail.CheckSubject, itemCheckDetail.CheckStatus, itemCheckDetail.GSanadradID,
                        itemCheckDetail.GOperID, itemCheckDetail.OperKind, itemCheckDetail.GPassID,
                        itemCheckDetail.GEbtalID, itemCheckDetail.GCurrencyTypeID, itemCheckDetail.CurrencyRate,
                        itemCheckDetail.CurrencyPrice, itemCheckDetail.GCompanyID, false, itemCheckDetail.SayadNo,
                        itemCheckDetail.NationalId, cn, sqlTrn, DatabaseName);
                
                sqlTrn.Commit();
                // Commit has already ended the transaction, so CloseConnection is given null for
                // it.
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                return GCheckID;
            }
            catch
            {
                // Rollback undoes the header and any details written so far, and the bare throw
                // hands the original exception to the caller.
                sqlTrn.Rollback();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                throw;
            }
        }

        public List<DastehCheckModel> SelectAll(string DatabaseName = "")
        {
            return DastehCheckDAL.SelectAll(DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Only GCheckId is read from the model; its other fields play no part in the delete.
        /// </summary>
        public void Delete(DastehCheckModel tbldastehcheckModel, string DatabaseName = "")
        {
            var cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var sqlTrn = cn.BeginTransaction();
            try
            {
                // Details are removed before the header and in the same transaction, so no detail
                // row is left carrying the id of a removed header. If either call fails, both are
                // rolled back.
                CheckDetailDAL.DeleteByCheckID(tbldastehcheckModel.GCheckId, cn, sqlTrn, DatabaseName);
                DastehCheckDAL.Delete(tbldastehcheckModel.GCheckId, cn, sqlTrn, DatabaseName);
                sqlTrn.Commit();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
            }
            catch
            {
                sqlTrn.Rollback();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                throw;
            }
            

        }

        public List<DastehCheckModel> SelectAllByAccountId(Guid GAccountID, string DatabaseName = "")
        {
            return DastehCheckDAL.SelectAllByAccountId(GAccountID, DatabaseName: DatabaseName);
        }
        public bool SelectByAccountIdBool(Guid GAccountID, string DatabaseName = "")
        {
            return DastehCheckDAL.SelectByAccountIdBool(GAccountID, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Only GCheckId is taken from the argument, which is not changed here. The returned model
        /// is whatever the DAL loads.
        /// </summary>
        public DastehCheckModel Select(DastehCheckModel m_CurrentDastehCheck, string DatabaseName = "")
        {
            return DastehCheckDAL.Select(m_CurrentDastehCheck.GCheckId, DatabaseName: DatabaseName);
        }
        #endregion
    }
}
