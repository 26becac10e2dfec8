/*
 * Thin pass-through from BankModel objects to BankDAL that splits each model into the fields the
 * DAL takes and forwards an optional DatabaseName. Every call passes null connection and
 * transaction, so this class opens no transaction and each operation stands alone.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;


using System.Transactions;
using JalnovoAccModel;
using JalnovoAccData;
namespace ZalnoNix
{
    [DataObject]
    public class BankBLL
    {
        public BankBLL()
        {
        }

        public Guid Insert(BankModel bankModel, string DatabaseName = "")
        {

            // bankModel must be non-null here and in Update and Delete, which read its fields with
            // no null check, unlike Select.
            return BankDAL.Insert(bankModel.BankName, bankModel.ChequeImage, bankModel.ReportFileName, null, null ,DatabaseName );


        }
        public BankModel Select(BankModel bankModel, string DatabaseName = "")
        {
            if (bankModel != null)
                return BankDAL.Select(bankModel.BankId, null, null, DatabaseName);
            else
                return null;
        }
        public List<BankModel> SelectAll(string DatabaseName = "")
        {
            return BankDAL.SelectAll(null, null, DatabaseName);
        }
        public void Update(BankModel bankModel, string DatabaseName = "")
        {

            BankDAL.Update(bankModel.BankId, bankModel.BankName, bankModel.ChequeImage, bankModel.ReportFileName, null, null, DatabaseName);

        }

        public void Delete(BankModel bankModel, string DatabaseName = "")
        {


            BankDAL.Delete(bankModel.BankId, null, null, DatabaseName);
        }

    }
}
