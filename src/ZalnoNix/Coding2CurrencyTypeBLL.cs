/*
 * Passes Coding2CurrencyType records between callers and Coding2CurrencyTypeDAL without opening
 * any connection or transaction here. Insert and Update unpack the model into separate id
 * arguments followed by two nulls and DatabaseName, while Select and Delete use only
 * GCoding2CurrencyTypelID. Each try block only rethrows, so DAL exceptions reach the caller
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// Summary description for Coding2CurrencyTypeBLL
    /// </summary>
    [DataObject]
    public class Coding2CurrencyTypeBLL
    {
        public Coding2CurrencyTypeBLL()
        {
        }

        /// <summary>
        /// Returns the id produced by the DAL insert. GCompanyID is passed here, but Update does
        /// not pass it.
        /// </summary>
        public Guid Insert(Coding2CurrencyTypeModel coding2currencytypeModel, string DatabaseName = "")
        {
            Guid _ret = new Guid();
            try
            {
                _ret = Coding2CurrencyTypeDAL.Insert(coding2currencytypeModel.GCoding2CurrencyTypelID
                                                    , coding2currencytypeModel.GAccID
                                                    , coding2currencytypeModel.GCurrencyTypeID
                                                    , coding2currencytypeModel.GCompanyID, null, null, DatabaseName);
            }
            catch
            {
                throw;
            }
            return _ret;
        }

        public Coding2CurrencyTypeModel Select(Coding2CurrencyTypeModel coding2currencytypeModel, string DatabaseName = "")
        {
            // Null input returns null without a database call.
            if (coding2currencytypeModel != null) return Coding2CurrencyTypeDAL.Select(coding2currencytypeModel.GCoding2CurrencyTypelID, DatabaseName: DatabaseName);
            else return null;
        }

        public List<Coding2CurrencyTypeModel> SelectAll(string DatabaseName = "")
        {
            return Coding2CurrencyTypeDAL.SelectAll(DatabaseName: DatabaseName);
        }

        public void Update(Coding2CurrencyTypeModel coding2currencytypeModel, string DatabaseName = "")
        {
            try
            {
                // Only GAccID and GCurrencyTypeID are sent alongside the record id.
                Coding2CurrencyTypeDAL.Update(coding2currencytypeModel.GCoding2CurrencyTypelID
                                                    , coding2currencytypeModel.GAccID
                                                    , coding2currencytypeModel.GCurrencyTypeID,null,null, DatabaseName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Always returns true, so the guard in Delete never stops a delete.
        /// </summary>
        private bool CanDelete(Coding2CurrencyTypeModel coding2currencytypeModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(Coding2CurrencyTypeModel coding2currencytypeModel, string DatabaseName = "")
        {
            if (!CanDelete(coding2currencytypeModel, DatabaseName)) return;

            try
            {
                Coding2CurrencyTypeDAL.Delete(coding2currencytypeModel.GCoding2CurrencyTypelID, DatabaseName: DatabaseName);
            }
            catch
            {
                throw;
            }
        }
    }
}
