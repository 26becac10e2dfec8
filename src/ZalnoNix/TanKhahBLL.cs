/*
 * Wraps TanKhahDAL for TanKhah records: each public method takes a TanKhahModel, ID or code check
 * and forwards it to the matching static DAL call, passing null for the two arguments that carry a
 * connection and transaction in the DAL calls of TankhahCostBLL. No method opens a transaction or
 * changes the data it forwards, so each call stands alone.
 */
using System;
using System.Collections.Generic;
using JalnovoAccData;
using JalnovoAccModel;
using System.ComponentModel;
using System.Data.SqlClient;

namespace ZalnoNix
{
    [DataObject]
    public class TanKhahBLL
    {
        public TanKhahBLL()
        {

        }

        #region Methods

        /// <summary>
        /// Returns the ID produced by TanKhahDAL.Insert; GCompanyID is sent here but not by Update.
        /// </summary>
        public Guid Insert(TanKhahModel tankhahModel, string DatabaseName = "")
        {
            return TanKhahDAL.Insert(tankhahModel.TankhahName, tankhahModel.FirstPrice, tankhahModel.GAccID, tankhahModel.GTafzilID, tankhahModel.GTafzilID5, tankhahModel.GTafzilID6, tankhahModel.GCompanyID, null, null, DatabaseName);
        }



        public List<TanKhahModel> SelectAll(string DatabaseName = "")
        {
            return TanKhahDAL.SelectAll(null, null, DatabaseName);
        }



        /// <summary>
        /// Writes the editable fields back under the model's GTankhahID.
        /// </summary>
        public void Update(TanKhahModel tankhahModel, string DatabaseName = "")
        {
            TanKhahDAL.Update(tankhahModel.GTankhahID, tankhahModel.TankhahName, tankhahModel.FirstPrice, tankhahModel.GAccID, tankhahModel.GTafzilID, tankhahModel.GTafzilID5, tankhahModel.GTafzilID6, null, null, DatabaseName);
        }

        private bool CanDelete(TanKhahModel tankhahModel, string DatabaseName = "")
        {
            return true;
        }


        public void Delete(TanKhahModel tankhahModel, string DatabaseName = "")
        {
            TanKhahDAL.Delete(tankhahModel.GTankhahID, null, null, DatabaseName);
        }


        /// <summary>
        /// Only GTankhahID is read from the argument; the DAL builds and returns the model.
        /// </summary>
        public TanKhahModel SelectNew(TanKhahModel tankhahModel, string DatabaseName = "")
        {
            return TanKhahDAL.SelectNew(tankhahModel.GTankhahID, null, null, DatabaseName);
        }

        public Boolean DuplicateCode(TanKhahModel mdl, string DatabaseName = "")
        {
            return TanKhahDAL.DuplicateCode(mdl, null, null, DatabaseName);
        }
        /// <summary>
        /// Returns the DAL's bool result for this ID rather than a model.
        /// </summary>
        public Boolean SelectByTankhahID(Guid GTankhahID, string DatabaseName = "")
        {
            return TanKhahDAL.SelectByGTankhahID(GTankhahID, null, null, DatabaseName);
        }


        #endregion
    }
}
