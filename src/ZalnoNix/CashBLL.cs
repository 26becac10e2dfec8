/*
 * Routes CashModel operations to CashDAL with null connection and transaction and an optional
 * DatabaseName, so each call runs on its own. Insert and Update flatten the model into positional
 * arguments. Delete first asks CanDelete, which looks up Chkd rows through ChkdDAL, and does
 * nothing when one exists. The remaining methods are single-call lookups and duplicate checks.
 */
using System;
using JalnovoAccData;
using JalnovoAccModel;

using System.ComponentModel;

using System.Transactions;
namespace ZalnoNix
{
    [DataObject]
    public class CashBLL
    {
        public CashBLL()
        {
        }

        public Guid Insert(CashModel Cash, string DatabaseName = "")
        {


            // The arguments are positional and mostly Guids, so a swap against the DAL's order
            // still compiles. GCompanyID sits just before GVakhTafzilId6 here, while Update leaves
            // it out.
            return CashDAL.Insert(Cash.CashName,  Cash.FirstPrice,  Cash.CurrentPrice,  Cash.GAccID,  Cash.GTafzilID,  Cash.GTafzilID5,  Cash.GTafzilID6,
                Cash.GAccDarID,  Cash.GDarTafzilID,  Cash.GDarTafzilID5,  Cash.GDarTafzilID6,  Cash.GAccVakhId,  Cash.GVakhTafzilId,  Cash.GCompanyID,  Cash.GVakhTafzilId6, null, null, DatabaseName);


        }

        public CashModel Select(CashModel cashModel, string DatabaseName = "")
        {
            if (cashModel != null)
                return CashDAL.Select(cashModel.GCashID,null,null,DatabaseName);

            else
                return null;

        }

        public System.Collections.Generic.List<CashModel> SelectAll(string DatabaseName = "")
        {
            return CashDAL.SelectAll(null,null, DatabaseName);
        }


        public void Update(CashModel Cash, string DatabaseName = "")
        {

            CashDAL.Update(Cash.GCashID, Cash.CashName, Cash.FirstPrice, Cash.CurrentPrice, Cash.GAccID, Cash.GTafzilID, Cash.GTafzilID5, Cash.GTafzilID6, Cash.GAccDarID, Cash.GDarTafzilID, Cash.GDarTafzilID5, Cash.GDarTafzilID6, Cash.GAccVakhId, Cash.GVakhTafzilId, Cash.GVakhTafzilId6, null, null, DatabaseName);
        }

        /// <summary>
        /// Returns false when ChkdDAL.SelectByCash reports rows for this GCashID, which blocks
        /// deletion of a cash entry still present in Chkd data.
        /// </summary>
        bool CanDelete(CashModel Cash, string DatabaseName = "")
        {
            if (ChkdDAL.SelectByCash(Cash.GCashID ,null, null, DatabaseName))
                return false;
            return true;
        }

        public void Delete(CashModel cashModel, string DatabaseName = "")
        {

            // A blocked delete returns without an exception, so callers cannot tell it apart from
            // a successful one.
            if (!CanDelete(cashModel, DatabaseName))
                return;

            CashDAL.Delete(cashModel.GCashID, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<CashModel> SelectAllForLookUp(string DatabaseName = "")
        {
            return CashDAL.SelectAllForLookUp(null, null, DatabaseName);
        }

        public bool DuplicateCode(CashModel mdl, string DatabaseName = "")
        {
            return CashDAL.DuplicateCode(mdl,null,null, DatabaseName);
        }

        public bool SelectByGAccID(Guid GAccID, string DatabaseName = "")
        {
            return CashDAL.SelectByAccID(GAccID ,null, null, DatabaseName);
        }

        public bool DuplicateDarCode(CashModel mdl,string DatabaseName = "")
        {
            return CashDAL.DuplicateDarCode(mdl,null, null, DatabaseName);
        }

        public CashModel SelectNew(CashModel cashModel,  string DatabaseName = "")
        {
            if (cashModel != null)
                return CashDAL.SelectNew(cashModel.GCashID, null, null, DatabaseName);

            else
                return null;
        }

        public bool SelectByAccID(Guid guID,  string DatabaseName = "")
        {
            return false;
        }

    }
}
