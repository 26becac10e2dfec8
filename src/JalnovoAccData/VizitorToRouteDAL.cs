/*
 * Links visitors to routes in tblVizitorToRoute, with calls to insert one link, delete all links
 * of a visitor, and list the links of a visitor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class VizitorToRouteDAL
    {
        /// <summary>
        /// Arguments come route first and visitor second, which is the reverse of the column list.
        /// The anonymous object's property names match the @ names, so the SQL binds correctly, but
        /// callers that pass positional arguments must keep this order.
        /// </summary>
        public static void Insert(Guid GRouteID, Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("INSERT INTO tblVizitorToRoute (GVisitorID, GRouteID) VALUES (@GVisitorID, @GRouteID)", new { GVisitorID, GRouteID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByVisitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblVizitorToRoute WHERE GVisitorID = @GVisitorID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<VizitorToRouteModel> SelectByVizitorID(Guid GVisitorID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<VizitorToRouteModel>("SELECT * FROM tblVizitorToRoute WHERE GVisitorID = @GVisitorID ORDER BY GRouteID", new { GVisitorID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
