/*
 * Records check transactions through TransChkdDAL without opening a transaction here. Insert maps
 * the fields of TransChkdModel and a ChkdModel holding empty dates onto TransChkdDAL.Insert and
 * returns the Guid it produces. InsertUpdate passes the whole model on.
 */
#region Using
using System;
using System.ComponentModel;

using JalnovoAccModel;
using JalnovoAccData;
#endregion
namespace ZalnoNix
{
    [DataObject]
    public class TransChkdBLL
    {
        public TransChkdBLL() { }

        public Guid Insert(TransChkdModel TransChkd, string DatabaseName = "")
        {
            // DarJarDate and VosolDate are always sent as empty strings, whatever the incoming
            // TransChkd holds.
            var chkdModel = new ChkdModel
            {
                DarJarDate = "",
                VosolDate = "",
            };

            var gTransChackId = TransChkdDAL.Insert(TransChkd.GChkdID, TransChkd.TransDate,
                TransChkd.OperKind, TransChkd.Description, TransChkd.GBankId, TransChkd.GCashId, TransChkd.GSrcCashId,
                TransChkd.TransNo, TransChkd.FinancialYear,
                TransChkd.CheckStatus, TransChkd.GTransChkdMasterId,
                chkdModel, TransChkd.GCompanyID, TransChkd.GSubDetailId_Par, TransChkd.RowId, TransChkd.GOperId, DatabaseName:DatabaseName);

            return gTransChackId;
        }

        public bool InsertUpdate(TransChkdModel TransChkd, string DatabaseName = "")
        {
            return TransChkdDAL.InsertUpdate(TransChkd, DatabaseName: DatabaseName);
        }
    }
}
