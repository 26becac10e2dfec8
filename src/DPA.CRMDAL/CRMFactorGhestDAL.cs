/*
 * Inserts and updates rows of tblCRMFactorGhest through DbHelper, passing on the optional
 * connection, transaction and database name. Insert and the UPDATE in Update bind through Args.
 * Update walks the list in order and, after writing each instalment, removes extra unpaid rows of
 * the same service and number when that instalment has no receipt.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DPA.CRMModel;
using JalnovoAccData;

namespace DPA.CRMDAL
{
    // Instalments of CRM service invoices; a receipt settles them (GDaryaftID, PayPrice, PayDate). An empty date is stored as NULL.
    public static class CRMFactorGhestDAL
    {
        public static Guid Insert(CRMFactorGhestModel CRMFactorGhest, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Any id already on the model is replaced, and the caller's object holds the new one
            // after the call.
            CRMFactorGhest.GCRMFactorGhestID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCRMFactorGhest (GCRMFactorGhestID, GCRMFactorServiceID, GCustomerId, GhestNo, GhestDate, GhestPrice, PayPrice, PayDate, GDaryaftID) " +
                "VALUES (@GCRMFactorGhestID, @GCRMFactorServiceID, @GCustomerId, @GhestNo, @GhestDate, @GhestPrice, @PayPrice, @PayDate, @GDaryaftID)", Args(CRMFactorGhest), SqlCon, SqlTran, DatabaseName);
            return CRMFactorGhest.GCRMFactorGhestID;
        }

        // As SaleFactorGhestDAL.Update: an instalment written back unpaid takes in the unpaid rest split off it.
        public static void Update(List<CRMFactorGhestModel> LstCRMFactorGhest, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            foreach (CRMFactorGhestModel Ghest in LstCRMFactorGhest)
            {
                DbHelper.Execute("UPDATE tblCRMFactorGhest SET GhestPrice = @GhestPrice, PayPrice = @PayPrice, PayDate = @PayDate, GDaryaftID = @GDaryaftID, GhestDate = @GhestDate " +
                    "WHERE GCRMFactorGhestID = @GCRMFactorGhestID", Args(Ghest), SqlCon, SqlTran, DatabaseName);
                // The UPDATE runs first, so the written row already has an empty GDaryaftID and is
                // kept out only by its own id. For example, if number 3 was split into a paid 400
                // row and an unpaid 600 row, writing the 400 row back with an empty GDaryaftID
                // deletes the 600 row. The DELETE binds only ids, GhestNo and GDaryaftID, so the
                // raw model goes in without Args.
                if (Ghest.GDaryaftID == Guid.Empty)
                    DbHelper.Execute("DELETE FROM tblCRMFactorGhest WHERE GCRMFactorServiceID = @GCRMFactorServiceID AND GhestNo = @GhestNo AND GCRMFactorGhestID <> @GCRMFactorGhestID " +
                        "AND GDaryaftID = @GDaryaftID AND PayPrice = 0", Ghest, SqlCon, SqlTran, DatabaseName);
            }
        }

        /// <summary>
        /// An unset DateTime is MinValue, so a model with only GhestDate set stores PayDate as NULL
        /// rather than year 1.
        /// </summary>
        private static object Args(CRMFactorGhestModel m)
        {
            return new
            {
                m.GCRMFactorGhestID, m.GCRMFactorServiceID, m.GCustomerId, m.GhestNo, GhestDate = m.GhestDate == DateTime.MinValue ? (DateTime?)null : m.GhestDate, m.GhestPrice, m.PayPrice,
                PayDate = m.PayDate == DateTime.MinValue ? (DateTime?)null : m.PayDate, m.GDaryaftID
            };
        }
    }
}
