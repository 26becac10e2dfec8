/*
 * Reads every tblPersonType row, ordered by PersonTypeID, as PersonTypeModel objects through
 * DbHelper.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class PersonTypeDAL
    {
        public static List<PersonTypeModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<PersonTypeModel>("SELECT * FROM tblPersonType ORDER BY PersonTypeID", null, SqlCon, SqlTran, DatabaseName);
        }
    }
}
