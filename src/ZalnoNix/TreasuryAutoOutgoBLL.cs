/*
 * Thin layer over TreasuryAutoOutgoDAL that adds one outgo row or lists the outgo rows of a
 * treasury-auto record, in each case passing null for connection and transaction.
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
    public class TreasuryAutoOutgoBLL
    {
        public TreasuryAutoOutgoBLL()
        { }

        /// <summary>
        /// The insert runs inside a TransactionScope that is completed only when the DAL call
        /// returns. A thrown exception skips Complete, so leaving the using block rolls the ambient
        /// transaction back before the rethrow.
        /// </summary>
        public Guid Insert(TreasuryAutoOutgoModel TreasuryAutooutgoModel, string DatabaseName = "")
        {
            Guid retVal = new Guid();
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    retVal = TreasuryAutoOutgoDAL.Insert(TreasuryAutooutgoModel, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return retVal;
        }

        public List<TreasuryAutoOutgoModel> SelectByGTreasuryAutoID(Guid GTreasuryAutoID, string DatabaseName = "")
        {

            return TreasuryAutoOutgoDAL.SelectByGTreasuryAutoID(GTreasuryAutoID, null, null, DatabaseName);
        }
    }
}
