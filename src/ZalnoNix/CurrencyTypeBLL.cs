/*
 * Passes currency type inserts, reads, updates and deletes to CurrencyTypeDAL, unpacking model
 * properties into its arguments. Insert, Update and Delete each run their one DAL call inside an
 * ambient TransactionScope, while the reads call the DAL directly. Every DAL call passes null in
 * the two argument slots where CustomerToPersonBLL passes its own connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel; // Used for Business Object.
using JalnovoAccModel;
using JalnovoAccData;
using System.Transactions;
using DORSANEX.CommonLibrary;
using System.Data.SqlClient;
using System.Data;

namespace ZalnoNix
{
    [DataObject]
    public class CurrencyTypeBLL
    {
        public Guid Insert(CurrencyTypeModel currencytypeModel, string DatabaseName = "")
        {
            Guid result = new Guid();

            try
            {
                // Complete runs only if the DAL call returns normally; an exception skips it, so
                // disposing the scope rolls the insert back.
                using (TransactionScope scope = new TransactionScope())
                {
                    result = CurrencyTypeDAL.Insert(currencytypeModel.CurrencyTypeName,
                        currencytypeModel.CurrencyTypeEName, currencytypeModel.GCompanyID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                // A bare throw rethrows the exception with its original stack trace; this catch
                // adds no handling of its own.
                throw;
            }
            return result;
        }
        public CurrencyTypeModel Select(CurrencyTypeModel currencytypeModel, string DatabaseName = "")
        {
            // A null model returns null without calling the DAL.
            if (currencytypeModel != null)
                return CurrencyTypeDAL.Select(currencytypeModel.GCurrencyTypeID, null, null, DatabaseName);
            return null;
        }
        public List<CurrencyTypeModel> SelectAll(string DatabaseName = "")
        {
            return CurrencyTypeDAL.SelectAll(null, null, DatabaseName);
        }
        public void Update(CurrencyTypeModel currencytypeModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // GCompanyID is not passed here, so an update sends only the two names for the
                    // row keyed by GCurrencyTypeID.
                    CurrencyTypeDAL.Update(currencytypeModel.GCurrencyTypeID,
                        currencytypeModel.CurrencyTypeName, currencytypeModel.CurrencyTypeEName,null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }   
        }

        private bool CanDelete(CurrencyTypeModel currencytypeModel, string DatabaseName = "")
        {
            // Returns true for every input, so Delete always goes on to the DAL call.
            return true;
        }

        public void Delete(CurrencyTypeModel currencytypeModel, string DatabaseName = "")
        {
            if (!CanDelete(currencytypeModel, DatabaseName))
                return;

            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    CurrencyTypeDAL.Delete(currencytypeModel.GCurrencyTypeID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }
        public List<CurrencyTypeModel> SelectAllForLookUp()
        {
            // Unlike the other methods, this one takes no database name and always passes an empty
            // string.
            return CurrencyTypeDAL.SelectAllForLookUp(null, null, "");
        }
    }
}
