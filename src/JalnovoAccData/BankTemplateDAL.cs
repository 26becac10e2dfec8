/*
 * Keeps templates in tblBankTemplate, each tied to a bank through BankId. It reads them as models
 * or, joined with the bank name, as a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class BankTemplateDAL
    {
        public static Guid Insert(BankTemplateModel BankTemplate, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A new Guid replaces any id on the model, and Insert returns it.
            BankTemplate.BankTemplateId = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblBankTemplate (BankTemplateId, BankId, TemplateName, Template) VALUES (@BankTemplateId, @BankId, @TemplateName, @Template)", BankTemplate, SqlCon, SqlTran, DatabaseName);
            return BankTemplate.BankTemplateId;
        }

        public static void Update(BankTemplateModel BankTemplate, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // BankId is rewritten too, so an update can move a template to another bank; all three
            // columns come from the model.
            DbHelper.Execute("UPDATE tblBankTemplate SET BankId = @BankId, TemplateName = @TemplateName, Template = @Template WHERE BankTemplateId = @BankTemplateId", BankTemplate, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid BankTemplateId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblBankTemplate WHERE BankTemplateId = @BankTemplateId", new { BankTemplateId }, SqlCon, SqlTran, DatabaseName);
        }

        public static BankTemplateModel Select(Guid BankTemplateId, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<BankTemplateModel>("SELECT * FROM tblBankTemplate WHERE BankTemplateId = @BankTemplateId", new { BankTemplateId }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<BankTemplateModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<BankTemplateModel>("SELECT * FROM tblBankTemplate ORDER BY TemplateName", null, SqlCon, SqlTran, DatabaseName);
        }

        public static DataSet SelectAllByDataSet(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The LEFT JOIN keeps templates whose BankId matches no bank, with BankName null.
            return DbHelper.SelectDataSet("SELECT t.BankTemplateId, t.BankId, b.BankName, t.TemplateName, t.Template FROM tblBankTemplate t LEFT JOIN tblBank b ON b.BankId = t.BankId ORDER BY t.TemplateName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
