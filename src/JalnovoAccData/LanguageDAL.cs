/*
 * Reads and writes rows of tblLanguage, each method sending one parameterized SQL statement to
 * DbHelper. Every method takes an optional connection, transaction and database name and passes
 * all three on unchanged, so a caller that holds an open transaction can hand it to these
 * statements.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class LanguageDAL
    {
        /// <summary>
        /// The id is made here, not by the database, and returned so the caller can refer to the
        /// new row at once.
        /// </summary>
        public static Guid Insert(string LanguageName, string LanguageDirection, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid LanguageID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblLanguage (LanguageID, LanguageName, LanguageDirection) VALUES (@LanguageID, @LanguageName, @LanguageDirection)",
                new { LanguageID, LanguageName, LanguageDirection }, SqlCon, SqlTran, DatabaseName);
            return LanguageID;
        }

        public static void Update(Guid LanguageID, string LanguageName, string LanguageDirection, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A LanguageID that matches no row makes the UPDATE change zero rows, and nothing here
            // checks that count.
            DbHelper.Execute("UPDATE tblLanguage SET LanguageName = @LanguageName, LanguageDirection = @LanguageDirection WHERE LanguageID = @LanguageID",
                new { LanguageID, LanguageName, LanguageDirection }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblLanguage WHERE LanguageID = @LanguageID", new { LanguageID }, SqlCon, SqlTran, DatabaseName);
        }

        public static LanguageModel Select(Guid LanguageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<LanguageModel>("SELECT * FROM tblLanguage WHERE LanguageID = @LanguageID", new { LanguageID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<LanguageModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The null argument means the query has no parameters, and the rows come back ordered
            // by LanguageName.
            return DbHelper.Select<LanguageModel>("SELECT * FROM tblLanguage ORDER BY LanguageName", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
