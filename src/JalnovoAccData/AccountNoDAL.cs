/*
 * Reads tblAccountNo rows through DbHelper and copies listed ones into another database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class AccountNoDAL
    {
        public static AccountNoModel Select(Guid GAccountID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<AccountNoModel>("SELECT * FROM tblAccountNo WHERE GAccountID = @GAccountID", new { GAccountID }, SqlCon, SqlTran, DatabaseName);
        }

        // the bank account that a receipt or payment names as its bank; an empty one when it names none
        public static AccountNoModel SelectByBankID(Guid GBankID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is matched against GAccountID. A missing row comes back as a new
            // AccountNoModel with default values, so callers can read its fields without a null
            // check.
            return Select(GBankID, SqlCon, SqlTran, DatabaseName) ?? new AccountNoModel();
        }

        // the bank accounts of these issued cheques
        public static List<AccountNoModel> SelectAllByChkps(string strLstId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstId goes into the SQL text as written, so it must already be a comma-separated
            // list of SQL literals; the rows are the accounts those tblCheckDetail serials point
            // to.
            return DbHelper.Select<AccountNoModel>("SELECT * FROM tblAccountNo WHERE GAccountID IN (SELECT GAccountId FROM tblCheckDetail WHERE GSerialId IN (" + strLstId + "))",
                null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<AccountNoModel> LstAccountNo, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Null entries are skipped before the id list is built.
            DbHelper.CopyToOtherDB("tblAccountNo", "GAccountID", "GAccountID IN (" + DbHelper.InList(LstAccountNo.Where(m => m != null).Select(m => m.GAccountId)) + ")",
                DestinationSqlConnectionString, DatabaseName);
        }
    }
}
