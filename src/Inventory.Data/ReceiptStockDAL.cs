using System;
using System.Data.SqlClient;
using JalnovoAccData;

namespace Inventory.Data
{
    public static class ReceiptStockDAL
    {
        // sets the status of a goods receipt (8: settled by a petty-cash expense, 1: open again) and gives back its price
        public static decimal UpdateStatus(Guid GReceiptStockID, byte Status, bool IsReturn, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblReceiptStock SET Status = @Status, IsReturn = @IsReturn WHERE GReceiptStockID = @GReceiptStockID", new { GReceiptStockID, Status, IsReturn }, SqlCon, SqlTran, DatabaseName);
            return Convert.ToDecimal(DbHelper.Scalar("SELECT Price FROM tblReceiptStock WHERE GReceiptStockID = @GReceiptStockID", new { GReceiptStockID }, SqlCon, SqlTran, DatabaseName) ?? 0m);
        }
    }
}
