using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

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
            return Select(GBankID, SqlCon, SqlTran, DatabaseName) ?? new AccountNoModel();
        }
    }
}
