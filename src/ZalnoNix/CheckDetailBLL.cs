/*
 * Forwards CheckDetailModel operations to CheckDetailDAL one call at a time. Each call passes null
 * connection and transaction and an optional DatabaseName, so no two calls share a transaction.
 * Besides insert, select and delete, it exposes status changes keyed by GSerialID and lookups by
 * operation, check id and pass id. The class does no checking of its own; each rule lives in the
 * DAL.
 */
using System;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;

using System.Transactions;
namespace ZalnoNix
{
    [DataObject]
    public class CheckDetailBLL
    {
        public CheckDetailBLL()
        {
        }

        public Guid Insert(CheckDetailModel Chkp, string DatabaseName = "")
        {


            // Twenty model fields are passed positionally, and GSerialId is not among them. A
            // reordering among fields of the same type would still compile, so this list must
            // match the DAL's parameter order.
            return CheckDetailDAL.Insert(Chkp.GCheckId, Chkp.CheckSerial, Chkp.GAccountId, Chkp.CheckDate, Chkp.CheckPrice, Chkp.CheckFor, Chkp.CheckSubject, Chkp.CheckStatus, Chkp.GSanadradID, Chkp.GOperID, Chkp.OperKind, Chkp.GPassID, Chkp.GEbtalID, Chkp.GCurrencyTypeID, Chkp.CurrencyRate, Chkp.CurrencyPrice, Chkp.GCompanyID, Chkp.CreateManualy, Chkp.SayadNo, Chkp.NationalId, null, null, DatabaseName);




        }

        public CheckDetailModel Select(CheckDetailModel CheckdetailModel, string DatabaseName = "")
        {
            // Returns null for a null model; otherwise looks the row up by GSerialId.
            if (CheckdetailModel != null)
                return CheckDetailDAL.Select(CheckdetailModel.GSerialId, null, null, DatabaseName);
            else
                return null;


        }

        /// <summary>
        /// This overload filters by operation kind and operation id, while the parameterless
        /// overload further down returns the DAL's full list.
        /// </summary>
        public System.Collections.Generic.List<CheckDetailModel> SelectAll(byte OperKind, Guid GOperID, string DatabaseName = "")
        {
            return CheckDetailDAL.SelectAll(OperKind, GOperID, null, null, DatabaseName);
        }

        public void Delete(CheckDetailModel CheckdetailModel, string DatabaseName = "")
        {

            CheckDetailDAL.Delete(CheckdetailModel.GSerialId, null, null, DatabaseName);

        }

        public void ReturnToBaseStatus(Guid GserialID, string DatabaseName = "")
        {
            CheckDetailDAL.ReturnToBaseStatus(GserialID, null, null, DatabaseName);
        }
        public string Fetch_CheckStatusName(Guid GSerialID, string DatabaseName = "")
        {
            return CheckDetailDAL.Fetch_CheckStatusName(GSerialID, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<CheckDetailModel> SelectAll(string DatabaseName = "")
        {
            return CheckDetailDAL.SelectAll(null, null, DatabaseName);
        }

        public System.Collections.Generic.List<CheckDetailModel> SelectAllByCheckID(Guid GCheckID, string DatabaseName = "")
        {
            return CheckDetailDAL.SelectAllByCheckID(GCheckID, null, null, DatabaseName);
        }

        public void FreeCheck(Guid GSerialID, string DatabaseName = "")
        {
            CheckDetailDAL.FreeCheck(GSerialID, null, null, DatabaseName);
        }
        /// <summary>
        /// CheckStatus is handed to the DAL exactly as the caller gives it; no value is checked
        /// here.
        /// </summary>
        public void EbtalCheck(Guid GSerialId, string CheckStatus, string DatabaseName = "")
        {
            CheckDetailDAL.EbtalCheck(GSerialId, CheckStatus, null, null, DatabaseName);
        }
        public void PrevVosol(Guid GSerialID, string DatabaseName = "")
        {
            CheckDetailDAL.PrevVosol(GSerialID, null, null, DatabaseName);
        }
        public void FirstCheck(CheckDetailModel mdl, string DatabaseName = "")
        {
            CheckDetailDAL.FirstCheck(mdl, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<CheckDetailModel> SelectByPassID(Guid GPassID, string DatabaseName = "")
        {
            return CheckDetailDAL.SelectByPassID(GPassID, null, null, DatabaseName);
        }

        /// <summary>
        /// Unlike the other methods, it has no DatabaseName parameter and always passes an empty
        /// string literal in its place.
        /// </summary>
        public bool IsDuplicate(int CheckSerial)
        {
            return CheckDetailDAL.IsDuplicate(CheckSerial, null, null, "");
        }


    }
}
