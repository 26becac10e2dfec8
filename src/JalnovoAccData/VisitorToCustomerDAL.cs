/*
 * Links visitors to customers in tblVisitorToCustomer, each row holding only GVisitorID and
 * GCustomerID. Links can be added one at a time but are removed only per visitor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class VisitorToCustomerDAL
    {
        public static void Insert(Guid GVisitorID, Guid GCustomerID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("INSERT INTO tblVisitorToCustomer (GVisitorID, GCustomerID) VALUES (@GVisitorID, @GCustomerID)", new { GVisitorID, GCustomerID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByVisitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Clears all customer links of one visitor in a single statement; a visitor with no
            // links simply affects no rows.
            DbHelper.Execute("DELETE FROM tblVisitorToCustomer WHERE GVisitorID = @GVisitorID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<VisitorToCustomerModel> SelectByVizitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Ordered by GCustomerID, so repeated reads of the same links come back in the same
            // order.
            return DbHelper.Select<VisitorToCustomerModel>("SELECT * FROM tblVisitorToCustomer WHERE GVisitorID = @GVisitorID ORDER BY GCustomerID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
