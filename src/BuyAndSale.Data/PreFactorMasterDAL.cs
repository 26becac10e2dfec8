/*
 * Sets the Status byte and the last-updated user and text date of the one PreFactorMaster row
 * chosen by GPreFactorMasterId, in one DbHelper statement, passing on the optional connection,
 * transaction and database name.
 */
using System;
using System.Data.SqlClient;
using JalnovoAccData;

namespace BuyAndSale.Data
{
    public static class PreFactorMasterDAL
    {
        public static void UpdateStatus(Guid GPreFactorMasterId, byte Status, Guid LastUpdatedBy, string LastUpdatedDate, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE PreFactorMaster SET Status = @Status, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate WHERE GPreFactorMasterId = @GPreFactorMasterId",
                new { GPreFactorMasterId, Status, LastUpdatedBy, LastUpdatedDate }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
