/*
 * Forwards BitSettingModel reads and writes to BitSettingDAL with null connection and transaction
 * and an optional DatabaseName, passing whole models rather than separate fields.
 */
using System;
using JalnovoAccData;
using JalnovoAccModel;

using System.ComponentModel;


using System.Transactions;
namespace ZalnoNix
{
    [DataObject]
    public class BitSettingBLL
    {
        public BitSettingBLL()
        {
        }

        public Guid Insert( BitSettingModel bitsettingModel, string DatabaseName ="")
        {
            return BitSettingDAL.Insert(bitsettingModel, null, null, DatabaseName);
        }

        public BitSettingModel Select(BitSettingModel bitsettingModel, string DatabaseName = "")
        {
            if (bitsettingModel != null)
                return BitSettingDAL.Select(bitsettingModel.BitSettingId, null, null, DatabaseName);
            else
                return null;

        }

        /// <summary>
        /// Returns a single BitSettingModel, not a list, just as the DAL's SelectAll does.
        /// </summary>
        public BitSettingModel SelectAll( string DatabaseName = "")
        {
            return BitSettingDAL.SelectAll(null, null, DatabaseName);
        }


        public void Update(BitSettingModel bitsettingModel, string DatabaseName = "")
        {

            BitSettingDAL.Update(bitsettingModel, null, null, DatabaseName);

        }
    }
}
