/*
 * Stores and reads the detail lines of a TankhahCost record in tblTankhahCostDetail, linked to the
 * parent through GTankhahCostID, and copies chosen lines to another database. Insert gives each
 * line a fresh key. DeleteByTankhahCostID removes every line of one parent. SelectByTankhahCostId
 * reads them back together with the price of any linked stock receipt. All methods except
 * InsertInOtherDB take an optional connection and transaction that are passed on to DbHelper, so
 * these calls can share a caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class TankhahCostDetailDAL
    {
        /// <summary>
        /// Any TankhahCostDetailID already on the model is replaced with a new Guid before the
        /// INSERT. The model keeps that new key, and it is also the return value.
        /// </summary>
        public static Guid Insert(TankhahCostDetailModel TankhahCostDetail, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            TankhahCostDetail.TankhahCostDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblTankhahCostDetail (TankhahCostDetailID, GTankhahCostID, TankhahCostTypeCode, GAccID, GSubDetailID, GSubDetailID5, GSubDetailID6, Price, FactorNo, Description, ModirDesc, " +
                "GReceiptStockID, GCustAccId, GCustSubDetailId4, GCustSubDetailId5, GCustSubDetailId6, GCurrencyTypeID, CurrencyPrice, CurrencyRate, VatKind, MashmolKind, GSubDetailIDVAT, CreatedBy, CreatedDate) " +
                "VALUES (@TankhahCostDetailID, @GTankhahCostID, @TankhahCostTypeCode, @GAccID, @GSubDetailID, @GSubDetailID5, @GSubDetailID6, @Price, @FactorNo, @Description, @ModirDesc, " +
                "@GReceiptStockID, @GCustAccId, @GCustSubDetailId4, @GCustSubDetailId5, @GCustSubDetailId6, @GCurrencyTypeID, @CurrencyPrice, @CurrencyRate, @VatKind, @MashmolKind, @GSubDetailIDVAT, @CreatedBy, @CreatedDate)",
                TankhahCostDetail, SqlCon, SqlTran, DatabaseName);
            return TankhahCostDetail.TankhahCostDetailID;
        }

        public static void DeleteByTankhahCostID(Guid GTankhahCostID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblTankhahCostDetail WHERE GTankhahCostID = @GTankhahCostID", new { GTankhahCostID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// The LEFT JOIN keeps lines with no stock receipt, and for those COALESCE gives a
        /// ReceiptStockPrice of 0. Lines come back in CreatedDate order.
        /// </summary>
        public static List<TankhahCostDetailModel> SelectByTankhahCostId(Guid GTankhahCostID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TankhahCostDetailModel>("SELECT d.*, COALESCE(r.Price, 0) AS ReceiptStockPrice FROM tblTankhahCostDetail d LEFT JOIN tblReceiptStock r ON r.GReceiptStockID = d.GReceiptStockID WHERE d.GTankhahCostID = @GTankhahCostID ORDER BY d.CreatedDate", new { GTankhahCostID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Copies to the destination the tblTankhahCostDetail rows whose TankhahCostDetailID
        /// matches a key in the list, with TankhahCostDetailID given to CopyToOtherDB as the key
        /// column.
        /// </summary>
        public static void InsertInOtherDB(List<TankhahCostDetailModel> LstTankhahCostDetail, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            DbHelper.CopyToOtherDB("tblTankhahCostDetail", "TankhahCostDetailID", "TankhahCostDetailID IN (" + DbHelper.InList(LstTankhahCostDetail.Select(m => m.TankhahCostDetailID)) + ")",
                DestinationSqlConnectionString, DatabaseName);
        }
    }
}
