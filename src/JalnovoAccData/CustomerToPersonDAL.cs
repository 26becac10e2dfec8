/*
 * Stores which person types a customer belongs to, one row of tblCustomerToPerson per customer and
 * type, each with its own new id. Delete removes every row of a customer at once, so a caller can
 * rewrite the set with Delete followed by one Insert per type, passing the same connection and
 * transaction so the steps stay together.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CustomerToPersonDAL
    {
        public static Guid Insert(int PersonTypeID, Guid GCustomerID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GCustomerToPersonID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCustomerToPerson (GCustomerToPersonID, GCustomerID, PersonTypeID) VALUES (@GCustomerToPersonID, @GCustomerID, @PersonTypeID)",
                new { GCustomerToPersonID, GCustomerID, PersonTypeID }, SqlCon, SqlTran, DatabaseName);
            return GCustomerToPersonID;
        }

        public static void Delete(Guid GCustomerID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCustomerToPerson WHERE GCustomerID = @GCustomerID", new { GCustomerID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Rows come back in PersonTypeID order; a customer with no rows gives an empty list.
        /// </summary>
        public static List<CustomerToPersoModel> SelectByCustomerID(Guid GCustomerID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<CustomerToPersoModel>("SELECT * FROM tblCustomerToPerson WHERE GCustomerID = @GCustomerID ORDER BY PersonTypeID",
                new { GCustomerID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
