/*
 * Manages sub-detail group records through SubDetailGroupDAL. Before an insert or update it asks
 * the DAL whether the model duplicates an existing entry, and on a match it sets ErrorMessage
 * instead of writing. Insert passes the same connection and transaction to the duplicate check,
 * the insert and the SubDetailUserDAL call; the other methods pass only DatabaseName. Lookups, the
 * code maximum and code-repeat checks go straight to the DAL.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;

namespace ZalnoNix
{
    [DataObjectAttribute()]
    public class SubDetailGroupBLL
    {

        /// <summary>
        /// Returns the new sub-detail id, or an empty Guid when the duplicate check matches;
        /// callers tell the two cases apart by the result or by ErrorMessage. sqlCon and sqlTran
        /// default to null.
        /// </summary>
        public Guid Insert(SubDetailGroupModel SubdetailGroup, System.Guid GuCode, SqlConnection sqlCon = null, SqlTransaction sqlTran = null/*0.4.0.7*/, string DatabaseName = ""/*0.4.0.7*/)
        {
            Guid result = new Guid();
            try
            {
                if (this.SelectByGSubDetailID(SubdetailGroup, sqlCon, sqlTran, DatabaseName))
                {
                    ErrorMessage = "کد وارد شده تکراری می باشد";
                    result = new Guid();
                }
                
                else
                {
                    result = SubDetailGroupDAL.Insert(SubdetailGroup.GDetailID, SubdetailGroup.SubDetailName, SubdetailGroup.Description, SubdetailGroup.Status,
                    SubdetailGroup.SubDetailCode, SubdetailGroup.CostKindID, SubdetailGroup.GCostKindID , sqlCon, sqlTran, DatabaseName);
                    // This call must come after the insert because it needs the id just returned;
                    // it passes that id and the parent GDetailID to SubDetailUserDAL.
                    UserAccessDAL.SubDetailUserDAL.InsertByGDetailID(result, SubdetailGroup.GDetailID, sqlCon, sqlTran, DatabaseName);
                }
            }   
            catch
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Uses the same duplicate check as Insert, but without a shared connection; on a match
        /// nothing is written and only ErrorMessage changes.
        /// </summary>
        public void Update(SubDetailGroupModel SubDetailGroupModel, string DatabaseName = ""/*0.4.0.7*/)
        {
            if (this.SelectByGSubDetailID(SubDetailGroupModel, DatabaseName: DatabaseName))
            {
                ErrorMessage = "کد وارد شده تکراری می باشد";
            }
            else
            {
                try
                {
                    SubDetailGroupDAL.Update(SubDetailGroupModel.GDetailID, SubDetailGroupModel.GSubDetailID,
                    SubDetailGroupModel.SubDetailName, SubDetailGroupModel.Description,
                    SubDetailGroupModel.Status, SubDetailGroupModel.SubDetailCode, SubDetailGroupModel.CostKindID
                    , DatabaseName: DatabaseName);
                }
                catch
                {
                    throw;
                }
            }
        }

        public void Delete(SubDetailGroupModel SubDetaigroupM, string DatabaseName = ""/*0.4.0.7*/)
        {
            try
            {
                SubDetailGroupDAL.Delete(SubDetaigroupM.GSubDetailID, DatabaseName: DatabaseName);
            }
            catch
            {
                throw;
            }
        }

        public List<SubDetailGroupModel> SelectByDetailID(Guid GDetailID, System.Guid GuCode, string DatabaseName = ""/*0.4.0.7*/)
        {
            try
            {
                return SubDetailGroupDAL.SelectByDetailID(GDetailID, GuCode, DatabaseName: DatabaseName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Despite its name this returns a bool: the DAL's answer to whether the model matches an
        /// existing entry, which Insert and Update treat as a duplicate.
        /// </summary>
        public bool SelectByGSubDetailID(SubDetailGroupModel subDetailM, System.Data.SqlClient.SqlConnection sqlCon = null, System.Data.SqlClient.SqlTransaction sqlTran = null, string DatabaseName = ""/*0.4.0.7*/)
        {
            try
            {
                return SubDetailGroupDAL.SelectBySubDetailID(subDetailM, sqlCon, sqlTran, DatabaseName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// دريافت آخرين کد تفصيلي
        /// </summary>       
        public string MaxSubDetailCode(DetailGroupModel DetailGroupM, string DatabaseName = ""/*0.4.0.7*/)
        {
            return SubDetailGroupDAL.MaxSubDetailCode(DetailGroupM, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// بررسی تکراري نبودن کد تفصيلي
        /// </summary>  
        /// <param name="subDetailCode">کد تفصيلي</param>     
        public System.Boolean SelectTekrarCode(string subDetailCode, System.Guid GSubDetailID, string DatabaseName = ""/*0.4.0.7*/)
        {
            try
            {
                // Both the code and GSubDetailID go to the DAL, and its boolean comes back
                // unchanged.
                return SubDetailGroupDAL.SelectTekrarCode(subDetailCode, GSubDetailID, DatabaseName: DatabaseName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Insert and Update write this when the duplicate check is true, and no method here resets
        /// it, so callers should read it right after the call they care about.
        /// </summary>
        public string ErrorMessage = "";
    }
}
