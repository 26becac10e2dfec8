/*
 * Thin layer over TreasuryAutoIncomeDAL for adding one income row and listing the rows of a
 * treasury-auto record; both methods pass the DAL no connection or transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    [DataObject]
    public class TreasuryAutoIncomeBLL
    {
        public TreasuryAutoIncomeBLL()
        { }

        /// <summary>
        /// Wraps the DAL insert in a TransactionScope. Complete is reached only if the insert
        /// returns; otherwise disposing the scope rolls back the ambient transaction and the
        /// exception is rethrown.
        /// </summary>
        public Guid Insert(TreasuryAutoIncomeModel TreasuryAutoincomeModel, string DatabaseName = "")
        {
            Guid retVal = new Guid();
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    retVal = TreasuryAutoIncomeDAL.Insert(TreasuryAutoincomeModel, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return retVal;
        }

        public List<TreasuryAutoIncomeModel> SelectAllByGTreasuryAutoID(Guid GTreasuryAutoID, string DatabaseName = "")
        {

            return TreasuryAutoIncomeDAL.SelectByGTreasuryAutoID(GTreasuryAutoID, null, null, DatabaseName);
        }
    }
}
