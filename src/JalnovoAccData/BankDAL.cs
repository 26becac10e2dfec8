/*
 * Keeps tblBank rows, each holding a name, a cheque image and a report file name. Writes take
 * these as separate arguments, while reads return BankModel.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class BankDAL
    {
        public static Guid Insert(string BankName, byte[] ChequeImage, string ReportFileName, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is made here rather than by the database, and is returned so callers can
            // refer to the new bank.
            Guid BankId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBank (BankId, BankName, ChequeImage, ReportFileName) VALUES (@BankId, @BankName, @ChequeImage, @ReportFileName)",
                new { BankId, BankName, ChequeImage, ReportFileName }, SqlCon, SqlTran, DatabaseName);
            return BankId;
        }

        public static void Update(Guid BankId, string BankName, byte[] ChequeImage, string ReportFileName, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every column is set from the arguments, so changing only the name still means
            // passing back the current image and report file name, or they are overwritten.
            DbHelper.Execute("UPDATE tblBank SET BankName = @BankName, ChequeImage = @ChequeImage, ReportFileName = @ReportFileName WHERE BankId = @BankId",
                new { BankId, BankName, ChequeImage, ReportFileName }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid BankId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Deletes by id alone; templates in tblBankTemplate that name this BankId are not
            // touched here.
            DbHelper.Execute("DELETE FROM tblBank WHERE BankId = @BankId", new { BankId }, SqlCon, SqlTran, DatabaseName);
        }

        public static BankModel Select(Guid BankId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<BankModel>("SELECT * FROM tblBank WHERE BankId = @BankId", new { BankId }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<BankModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<BankModel>("SELECT * FROM tblBank ORDER BY BankName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
