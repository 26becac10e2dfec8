/*
 * Provides reads of the coding-accounting table, filtered by code length and range, by level, or
 * by parent. Each method forwards its arguments to TblCodingAccountingDAL with null connection and
 * transaction and returns the result unchanged.
 */
#region USE

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;

using JalnovoAccModel;
using JalnovoAccData;

#endregion

//Namespace
namespace ZalnoNix
{    
    [DataObject]
    public class TblCodingAccountingBLL
    {
        //Constructor
        public TblCodingAccountingBLL()
        {
        }

        #region S

        /// <summary>
        /// Filters by code length and the range FromCode to ToCode. The catch only rethrows, so
        /// exceptions reach the caller unchanged.
        /// </summary>
        public List<TblCodingAccountingModel> Select(int lenCode, string FromCode, string ToCode, string DatabaseName = "")
        {
            List<TblCodingAccountingModel> returnList = new List<TblCodingAccountingModel>();

            try
            {
                returnList = TblCodingAccountingDAL.Select(lenCode, FromCode, ToCode, null, null, DatabaseName);
            }
            catch
            {
                throw;
            }

            return returnList;
        }

        /// <summary>
        /// Same filter as Select, but returned as a DataSet.
        /// </summary>
        public DataSet SelectDataSet(int lenCode, string FromCode, string ToCode, string DatabaseName = "")
        {
            DataSet returnValue;
            try
            {
                returnValue = TblCodingAccountingDAL.SelectDataSet(lenCode, FromCode, ToCode, null, null, DatabaseName);
            }
            catch
            {
                throw;
            }
            return returnValue;
        }

        public List<TblCodingAccountingModel> SelectAll(int Level, string DatabaseName = "")
        {
            return TblCodingAccountingDAL.SelectAll(Level, null, null, DatabaseName);
        }

        /// <summary>
        /// Overload taking an int parent id; the next overload takes a Guid.
        /// </summary>
        public bool HavingSubGroup(int ParentID, string DatabaseName = "")
        {
            return TblCodingAccountingDAL.HavingSubGroup(ParentID, null, null, DatabaseName);
        }

        public bool HavingSubGroup(System.Guid GParentID, string DatabaseName = "")
        {
            return TblCodingAccountingDAL.HavingSubGroup(GParentID, null, null, DatabaseName);
        }
        #endregion
    }
}
