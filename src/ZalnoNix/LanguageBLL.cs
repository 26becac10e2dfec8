/*
 * Business-layer wrapper for language records holding a name and a text direction. Insert, Update
 * and Delete each wrap a single LanguageDAL call in a TransactionScope that commits only when
 * Complete is reached. The reads pass straight through with null connection and transaction
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
namespace ZalnoNix
{
    [DataObject]
    public class LanguageBLL
    {
        public LanguageBLL() { }

        /// <summary>
        /// Returns the Guid produced by LanguageDAL.Insert, while Select, Update and Delete
        /// identify a row by LanguageID instead.
        /// </summary>
        public System.Guid Insert(LanguageModel languageModel, string DatabaseName = "")
        {
            System.Guid id = new System.Guid();
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    id = LanguageDAL.Insert(languageModel.LanguageName, languageModel.LanguageDirection, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
            return id;
        }

        /// <summary>
        /// A null model yields null rather than an exception.
        /// </summary>
        public LanguageModel Select(LanguageModel languageModel, string DatabaseName = "")
        {
            if (languageModel != null)
                return LanguageDAL.Select(languageModel.LanguageID, null, null, DatabaseName);
            else
                return null;
        }

        public List<LanguageModel> SelectAll(string DatabaseName = "")
        {
            return LanguageDAL.SelectAll(null, null, DatabaseName);
        }

        public void Update(LanguageModel languageModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    LanguageDAL.Update(languageModel.LanguageID, languageModel.LanguageName, languageModel.LanguageDirection, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true for every input, so Delete always reaches the DAL call.
        /// </summary>
        bool CanDelete(LanguageModel languageModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(LanguageModel languageModel, string DatabaseName = "")
        {
            if (!CanDelete(languageModel, DatabaseName))
                return;

            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // Only LanguageID is sent; the other model fields play no part in the delete.
                    LanguageDAL.Delete(languageModel.LanguageID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
