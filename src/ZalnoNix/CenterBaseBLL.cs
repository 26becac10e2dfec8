/*
 * Keeps each center-base record in step with a sub-detail group entry. Insert and
 * UpdateWithSubDetailGroup run three steps inside one SqlTransaction on a connection for
 * DatabaseName: an upsert of the sub-detail group, a link of that group to GDetailID through
 * SubDetailUserDAL, and the center-base write. Delete removes the center row and its group
 * together. Any exception rolls every step back and is rethrown, while reads and the code check go
 * straight to the DAL without a transaction.
 */
using System;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;
using UserAccessDAL;
using System.Transactions;
using System.Data.SqlClient;
namespace ZalnoNix
{
    [DataObject]
    public class CenterBaseBLL
    {
        public CenterBaseBLL()
        {
        }

        public Guid Insert(CenterBaseModel CenterBase, Guid GDetailID, Guid GuCode,string DatabaseName ="")
        {
            Guid retVal = new Guid();
           
            var conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var trans = conn.BeginTransaction();

            try
            {

                // UpdateOrInsert returns the group id, which is written back into the model so the
                // next two calls use it. The model keeps this value even if the transaction later
                // rolls back. The fixed text and "1" are passed unchanged on every call.
                CenterBase.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, CenterBase.GSubDetailID, CenterBase.cbCode, CenterBase.cbName, "تعریف مرکز هزینه", CenterBase.GCompanyID, "1", conn, trans, DatabaseName);

                SubDetailUserDAL.InsertByGDetailID(CenterBase.GSubDetailID, GDetailID, conn, trans, DatabaseName);



                // Runs last so it receives the GSubDetailID set above; its returned id becomes the
                // method's result.
                retVal = CenterBaseDAL.Insert(CenterBase.cbCode, CenterBase.cbName, CenterBase.cbDesc, CenterBase.CenterBaseTypeCode, CenterBase.OverheadRate, CenterBase.GroundLevel, CenterBase.Power, CenterBase.SharingBaseCode, CenterBase.GSubDetailID, CenterBase.GCompanyID, CenterBase.OverheadPercent, conn, trans, DatabaseName);




                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);

            }
            catch
            {

                // The rollback undoes the group upsert and the user link as well as the center
                // insert, because all three ran on trans.
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);

                throw;

            }
            return retVal;
        }

        public void Delete(CenterBaseModel tblcenterbaseModel, string DatabaseName = "")
        {

            SqlConnection Conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction Trans = Conn.BeginTransaction();

            try
            {
                // The center row is deleted first and its sub-detail group second. Both use Trans,
                // so a failure in either leaves both in place.
                CenterBaseDAL.Delete(tblcenterbaseModel.GcbID,  Conn, Trans, DatabaseName);
                SubDetailGroupDAL.Delete(tblcenterbaseModel.GSubDetailID,  Conn, Trans, DatabaseName);

                Trans.Commit();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

            }
            catch
            {

                Trans.Rollback();
                Trans = null;
                DorsanexConnectionManager.CloseConnection(Conn, Trans);

                throw;

            }
        }

        public bool TekrarCenterBaseCode(Guid GcbID, string cbCode, string DatabaseName = "")
        {
            return CenterBaseDAL.TekrarCenterBaseCode(GcbID, cbCode, null, null, DatabaseName);
        }

        public void UpdateWithSubDetailGroup(CenterBaseModel CenterBaseM, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
           
            var conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var trans = conn.BeginTransaction();

            try
            {

                // Same three steps as Insert, but ending in CenterBaseDAL.Update keyed by GcbID.
                // The id from UpdateOrInsert replaces the model's GSubDetailID before the update
                // stores it, so the center is saved pointing at the group written in this
                // transaction.
                CenterBaseM.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, CenterBaseM.GSubDetailID, CenterBaseM.cbCode, CenterBaseM.cbName, "تعریف مرکز هزینه", CenterBaseM.GCompanyID, "1", conn, trans, DatabaseName);
                
                SubDetailUserDAL.InsertByGDetailID(CenterBaseM.GSubDetailID, GDetailID, conn, trans, DatabaseName);

             
           
                CenterBaseDAL.Update(CenterBaseM.GcbID, CenterBaseM.cbCode, CenterBaseM.cbName, CenterBaseM.cbDesc, CenterBaseM.CenterBaseTypeCode, CenterBaseM.OverheadRate, CenterBaseM.GroundLevel, CenterBaseM.Power, CenterBaseM.SharingBaseCode, CenterBaseM.GSubDetailID, CenterBaseM.OverheadPercent, conn, trans, DatabaseName);

           
           

                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);

            }
            catch
            {

                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);

                throw;

            }
        }

        public System.Collections.Generic.List<CenterBaseModel> SelectAll(Guid GuCode,string DatabaseName = "")
        {
            return CenterBaseDAL.SelectAll(GuCode,0, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<CenterBaseModel> SelectAllWithSubDetail(Guid GDetailID, Guid GuCode,string DatabaseName =  "")
        {
            return CenterBaseDAL.SelectAllWithSubDetail(GDetailID, GuCode, null, null, DatabaseName);
        }
        /// <summary>
        /// Returns the DAL's MaxCenterBaseNo result for the given detail group as a string.
        /// </summary>
        public string MaxSubDetailCode(DetailGroupModel DetailGroupM, string DatabaseName = "")
        {
            return CenterBaseDAL.MaxCenterBaseNo(DetailGroupM, null, null, DatabaseName);
        }
    }


}
