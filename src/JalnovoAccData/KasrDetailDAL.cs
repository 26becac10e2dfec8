/*
 * Stores and reads the deduction rows of a receipt or payment document in tblKasrDetail. Each row
 * is keyed by the document's id GPardakhtDaryaftID together with OperKindID. Insert creates a row
 * with a fresh id. The delete and select methods each work on one document of one kind.
 * Update_PardakhtId moves rows to another document id, and InsertInOtherDB copies given rows to
 * another database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    // Deductions (کسورات) of a receipt or payment; OperKindID is the kind of the document.
    public static class KasrDetailDAL
    {
        public static Guid Insert(Guid GPardakhtDaryaftID, int OperKindID, Guid GAccID, Guid GTafzilID, Guid GTafzilID5, Guid GTafzilID6, decimal Price, Guid GCurrencyTypeID, decimal CurrencyPrice,
            decimal CurrencyRate, string Description, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is made here and returned, so the caller can refer to the new row without
            // reading it back.
            Guid GKasrDetailID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblKasrDetail (GKasrDetailID, GPardakhtDaryaftID, OperKindID, GAccID, GTafzilID, GTafzilID5, GTafzilID6, Price, GCurrencyTypeID, CurrencyPrice, CurrencyRate, " +
                "Description, GCompanyID) VALUES (@GKasrDetailID, @GPardakhtDaryaftID, @OperKindID, @GAccID, @GTafzilID, @GTafzilID5, @GTafzilID6, @Price, @GCurrencyTypeID, @CurrencyPrice, " +
                "@CurrencyRate, @Description, @GCompanyID)",
                new { GKasrDetailID, GPardakhtDaryaftID, OperKindID, GAccID, GTafzilID, GTafzilID5, GTafzilID6, Price, GCurrencyTypeID, CurrencyPrice, CurrencyRate, Description, GCompanyID },
                SqlCon, SqlTran, DatabaseName);
            return GKasrDetailID;
        }

        /// <summary>
        /// Removes every deduction of this document of this kind; rows of the same document under
        /// another kind stay.
        /// </summary>
        public static void DeleteByOperKind_ParDarID(Guid GPardakhtDaryaftID, int OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblKasrDetail WHERE GPardakhtDaryaftID = @GPardakhtDaryaftID AND OperKindID = @OperKind", new { GPardakhtDaryaftID, OperKind }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<KasrDetailModel> SelectByParDarID(Guid GPardakhtDaryaftID, int OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A document's deductions of one kind, largest Price first.
            return DbHelper.Select<KasrDetailModel>("SELECT * FROM tblKasrDetail WHERE GPardakhtDaryaftID = @GPardakhtDaryaftID AND OperKindID = @OperKind ORDER BY Price DESC",
                new { GPardakhtDaryaftID, OperKind }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Update_PardakhtId(Guid GPardakhtID, Guid OldGPardakhtID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Moves every deduction of the old document id to the new one, whatever its
            // OperKindID.
            DbHelper.Execute("UPDATE tblKasrDetail SET GPardakhtDaryaftID = @GPardakhtID WHERE GPardakhtDaryaftID = @OldGPardakhtID", new { GPardakhtID, OldGPardakhtID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertInOtherDB(List<KasrDetailModel> LstKasrDetail, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Only the ids are taken from the models; CopyToOtherDB gets them as a condition on
            // GKasrDetailID, together with the destination connection string.
            DbHelper.CopyToOtherDB("tblKasrDetail", "GKasrDetailID", "GKasrDetailID IN (" + DbHelper.InList(LstKasrDetail.Select(m => m.GKasrDetailID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
