using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BuyAndSale.Entity;
using JalnovoAccData;

namespace BuyAndSale.Data
{
    // Instalments of sales invoices; a receipt settles them (GDaryaftID, PayPrice, ShPayDate).
    public static class SaleFactorGhestDAL
    {
        public static Guid Insert(SaleFactorGhestModel SaleFactorGhest, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            SaleFactorGhest.GSaleFactorGhestID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblSaleFactorGhest (GSaleFactorGhestID, GSaleFactorMasterID, GSaleFactorDetailID, GCustomerId, GhestNo, ShGhestDate, GhestPrice, PayPrice, ShPayDate, GDaryaftID, " +
                "GAccId, GSubDetailId, GSubDetailId5, GSubDetailId6) VALUES (@GSaleFactorGhestID, @GSaleFactorMasterID, @GSaleFactorDetailID, @GCustomerId, @GhestNo, @ShGhestDate, @GhestPrice, " +
                "@PayPrice, @ShPayDate, @GDaryaftID, @GAccId, @GSubDetailId, @GSubDetailId5, @GSubDetailId6)", SaleFactorGhest, SqlCon, SqlTran, DatabaseName);
            return SaleFactorGhest.GSaleFactorGhestID;
        }

        // Writes the instalments as given. An instalment written back unpaid takes in the unpaid rest that a
        // part payment split off it (same invoice and number), so that putting instalments back undoes the split.
        public static void Update(List<SaleFactorGhestModel> LstSaleFactorGhest, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            foreach (SaleFactorGhestModel Ghest in LstSaleFactorGhest)
            {
                DbHelper.Execute("UPDATE tblSaleFactorGhest SET GhestPrice = @GhestPrice, PayPrice = @PayPrice, ShPayDate = @ShPayDate, GDaryaftID = @GDaryaftID, ShGhestDate = @ShGhestDate " +
                    "WHERE GSaleFactorGhestID = @GSaleFactorGhestID", Ghest, SqlCon, SqlTran, DatabaseName);
                if (Ghest.GDaryaftID == Guid.Empty)
                    DbHelper.Execute("DELETE FROM tblSaleFactorGhest WHERE GSaleFactorMasterID = @GSaleFactorMasterID AND GhestNo = @GhestNo AND GSaleFactorGhestID <> @GSaleFactorGhestID " +
                        "AND GDaryaftID = @GDaryaftID AND PayPrice = 0", Ghest, SqlCon, SqlTran, DatabaseName);
            }
        }
    }
}
