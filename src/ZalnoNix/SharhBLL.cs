/*
 * Passes sharh records between callers and SharhDAL, unpacking the model's fields for insert,
 * update and lookup by GsharhID. Deletes run inside a TransactionScope, and every DAL call is
 * given DatabaseName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;
using System.Transactions;

namespace ZalnoNix
{
    [DataObjectAttribute()]
    public class SharhBLL
    {

        /// <summary>
        /// Only the sharh text and GCompanyID go to the DAL, and the Guid it returns is passed back
        /// unchanged.
        /// </summary>
        public Guid Insert(SharhModel tblsharhModel, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SharhDAL.Insert(tblsharhModel.sharh, tblsharhModel.GCompanyID, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// A null model yields null without any DAL call; otherwise only GsharhID is used for the
        /// lookup.
        /// </summary>
        public JalnovoAccModel.SharhModel Select(SharhModel tblsharhModel, string DatabaseName = ""/*0.4.0.7*/)
        {
            if (tblsharhModel != null)
                return SharhDAL.Select(tblsharhModel.GsharhID, DatabaseName: DatabaseName);
            else return null;
        }

        public List<SharhModel> SelectAll(string DatabaseName = ""/*0.4.0.7*/)
        {
            return SharhDAL.SelectAll(DatabaseName: DatabaseName);
        }

        public void Update(SharhModel tblsharhModel, string DatabaseName = ""/*0.4.0.7*/)
        {
            SharhDAL.Update(tblsharhModel.GsharhID, tblsharhModel.sharh, DatabaseName: DatabaseName);
        }

        private bool CanDelete(SharhModel tblsharhModel, string DatabaseName = ""/*0.4.0.7*/)
        {
            return true;
        }

        public void Delete(SharhModel tblsharhModel, string DatabaseName = ""/*0.4.0.7*/)
        {
            // CanDelete returns true for any input, so Delete always goes on to the DAL call.
            if (!CanDelete(tblsharhModel, DatabaseName)) return;

            try
            {
                using (TransactionScope transactionScope = new TransactionScope())
                {
                    SharhDAL.Delete(tblsharhModel.GsharhID, DatabaseName: DatabaseName);
                    // Complete runs only after the DAL delete returns; if the delete throws, the
                    // scope is disposed uncompleted and the exception is rethrown.
                    transactionScope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
