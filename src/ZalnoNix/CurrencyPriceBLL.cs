/*
 * Passes currency price records between callers and CurrencyPriceDAL. Insert, Update and Delete
 * each run their single DAL call inside a TransactionScope and commit it with Complete, while
 * Select and SelectAll read with no scope. Every method forwards the optional DatabaseName so the
 * DAL picks the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalnovoAccModel;
using JalnovoAccData;
using System.Transactions;
using System.ComponentModel;
using System.Data;
using DORSANEX.CommonLibrary;
using System.Data.SqlClient;

namespace ZalnoNix
{
    /// <summary>
    /// DataObjectAttribute lets design-time data source tools list this class as a source of data
    /// methods.
    /// </summary>
    [DataObject]
    public class CurrencyPriceBLL
    {
        #region Constructor
        public CurrencyPriceBLL()
        {

        }
        #endregion
        #region Insert


        /// <summary>
        /// Starts at Guid.Empty and takes the ID returned by the DAL. If the DAL throws, the scope
        /// is disposed without Complete, so the insert is rolled back and the exception reaches the
        /// caller.
        /// </summary>
        public Guid Insert(CurrencyPriceModel currencypriceModel, string DatabaseName = "")
        {
            Guid GCurrencyPriceID = Guid.Empty;
            #region Method 1

            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // Insert passes GCompanyID to the DAL, but Update does not.
                    GCurrencyPriceID = CurrencyPriceDAL.Insert(currencypriceModel.GCurrencyTypeID, currencypriceModel.EffectiveDate, currencypriceModel.Price,
                                                          currencypriceModel.GCompanyID, DatabaseName: DatabaseName);

                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }

            #endregion

            return GCurrencyPriceID;
        }
        #endregion
        #region Select

         /// <summary>
         /// Only GCurrencyPriceID is read from the argument. A null model returns null without
         /// calling the DAL.
         /// </summary>
         public CurrencyPriceModel Select(CurrencyPriceModel currencypriceModel, string DatabaseName = "")
         {
            if (currencypriceModel != null)
                return CurrencyPriceDAL.Select(currencypriceModel.GCurrencyPriceID, DatabaseName: DatabaseName);
            else
                return null;
         }
         #endregion
        #region SelectAll

         public List<CurrencyPriceModel> SelectAll(string DatabaseName = "")
         {
             return CurrencyPriceDAL.SelectAll(DatabaseName: DatabaseName);
         }

       #endregion

        #region Update

         /// <summary>
         /// Sends the ID together with the type, date and price. Complete is reached only if the
         /// DAL call returns, so a failed update is rolled back before the exception is rethrown.
         /// </summary>
         public void Update(CurrencyPriceModel currencypriceModel, string DatabaseName = "")
         {
             #region Method 1

             try
             {
                 using (TransactionScope scope = new TransactionScope())
                 {
                     CurrencyPriceDAL.Update(currencypriceModel.GCurrencyPriceID, currencypriceModel.GCurrencyTypeID, currencypriceModel.EffectiveDate, 
                                             currencypriceModel.Price, DatabaseName: DatabaseName);
                     scope.Complete();
                 }
             }
             catch
             {
                 throw;
             }

             #endregion

         }

        #endregion
        #region Delete


         /// <summary>
         /// برگشت داده می شود ،true اگر امکان حذف وجود داشته باشد
         /// </summary>
         /// <param name="currencypriceModel"></param>
         /// <returns></returns>
         private bool CanDelete(CurrencyPriceModel currencypriceModel, string DatabaseName = "")
         {
             return true;
         }

        /// <summary>
        /// CanDelete returns true for any input, so a delete always reaches the DAL call, inside
        /// its own committed scope.
        /// </summary>
        public void Delete(CurrencyPriceModel currencypriceModel, string DatabaseName = "")
         {
             if (!CanDelete(currencypriceModel, DatabaseName:DatabaseName))
                 return;

             #region Method 1

             try
             {
                 using (TransactionScope scope = new TransactionScope())
                 {

                     CurrencyPriceDAL.Delete(currencypriceModel.GCurrencyPriceID, DatabaseName: DatabaseName);
                     scope.Complete();
                 }
             }
             catch
             {
                 throw;
             }

             #endregion
         }
         #endregion

        /// <summary>
        /// Returns false for every argument, without calling the DAL.
        /// </summary>
        internal bool SelectByGCurrencyTypeIDTop(CurrencyTypeModel currencytypeModel, string DatabaseName = "")
        {
            return false;
        }
    }
}
