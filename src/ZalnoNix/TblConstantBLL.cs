/*
 * Creates, reads, updates and deletes TblConstantModel records by forwarding them to
 * TblConstantDAL. Each write runs inside a TransactionScope and passes null connection and
 * transaction to the DAL. Complete is called only after the DAL call returns, so an exception
 * leaves the scope uncompleted and its disposal rolls it back. Reads run without a scope.
 */
#region USE

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

using JalnovoAccData;
using JalnovoAccModel;

#endregion

//Namespace
namespace ZalnoNix
{    
    [System.ComponentModel.DataObject]
    public class TblConstantBLL
    {
        #region Constructor
        public TblConstantBLL()
        {
        }
        #endregion

        #region C

        /// <summary>
        /// Passes the model's fields one by one, including GCompanyID, and returns the Guid the DAL
        /// produces.
        /// </summary>
        public System.Guid Insert(TblConstantModel tblconstantModel, string DatabaseName = "")
        {
            System.Guid returnValue = new System.Guid();
            try
            {
                using (TransactionScope sc = new TransactionScope())
                {
                    returnValue = TblConstantDAL.Insert(tblconstantModel.genno, tblconstantModel.workno, tblconstantModel.workname, tblconstantModel.bossname, tblconstantModel.addr, tblconstantModel.actkind, tblconstantModel.taxfield, tblconstantModel.city, tblconstantModel.gendate, tblconstantModel.genplace, tblconstantModel.tel, tblconstantModel.GCompanyID, null, null, DatabaseName);
                    // Marks the scope to commit when it is disposed at the end of the using block.
                    sc.Complete();
                }
            }
            catch
            {
                throw;
            }
            return returnValue;
        }

        #endregion

        #region S

        /// <summary>
        /// A null model returns null without a database call; otherwise only cID is used for the
        /// lookup.
        /// </summary>
        public TblConstantModel Select(TblConstantModel tblconstantModel, string DatabaseName = "")
        {
            if (tblconstantModel != null)
                return TblConstantDAL.Select(tblconstantModel.cID, null, null, DatabaseName);
            else
                return null;
        }

        public List<TblConstantModel> SelectAll(string DatabaseName = "")
        {
            return TblConstantDAL.SelectAll(null, null, DatabaseName);
        }
        #endregion

        #region U

        /// <summary>
        /// Passes cID plus the same fields as Insert except GCompanyID, so this call does not
        /// change the company.
        /// </summary>
        public void Update(TblConstantModel tblconstantModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope sc = new TransactionScope())
                {
                    TblConstantDAL.Update(tblconstantModel.cID, tblconstantModel.genno, tblconstantModel.workno, tblconstantModel.workname, tblconstantModel.bossname, tblconstantModel.addr, tblconstantModel.actkind, tblconstantModel.taxfield, tblconstantModel.city, tblconstantModel.gendate, tblconstantModel.genplace, tblconstantModel.tel, null, null, DatabaseName);
                    sc.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region D

        /// <summary>
        /// Returns true for every input, so Delete always goes on.
        /// </summary>
        private bool CanDelete(TblConstantModel tblconstantModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(TblConstantModel tblconstantModel, string DatabaseName = "")
        { 
            if (!CanDelete(tblconstantModel, DatabaseName))
                return;

            try
            {
                using (TransactionScope sc = new TransactionScope())
                {
                    // The record is removed by cID alone; the other fields of the model are
                    // ignored.
                    TblConstantDAL.Delete(tblconstantModel.cID, null, null, DatabaseName);
                    sc.Complete();
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
