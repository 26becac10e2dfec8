/*
 * Replaces the whole FormsToBabat set with a new list and reads it back. Insert runs DeleteAll and
 * then inserts each given item inside one transaction, so on failure the old rows stay. With an
 * empty list, only DeleteAll runs before the commit. Both methods use DorsanexConnectionManager's
 * default connection and take no DatabaseName.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// Summary description for FormsToBabatBLL
    /// </summary>
    [DataObject]
    public class FormsToBabatBLL
    {
        public FormsToBabatBLL()
        {
        }

        public void Insert(List<FormsToBabatModel> lstFormsToBabat)
        {
            System.Data.SqlClient.SqlConnection SqlConn = DorsanexConnectionManager.GetConnection();
            System.Data.SqlClient.SqlTransaction SqlTran = SqlConn.BeginTransaction();

            try
            {
                FormsToBabatDAL.DeleteAll(SqlConn, SqlTran);
                foreach (var item in lstFormsToBabat)
                {
                    FormsToBabatDAL.Insert(item, SqlConn, SqlTran);
                }
                SqlTran.Commit();
                SqlTran = null;

                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);
            }
            catch
            {
                SqlTran.Rollback();
                SqlTran = null;
                DorsanexConnectionManager.CloseConnection(SqlConn, SqlTran);

                throw;
            }
        }

        public List<FormsToBabatModel> SelectAll()
        {
            return FormsToBabatDAL.SelectAll();
        }
    }
}
