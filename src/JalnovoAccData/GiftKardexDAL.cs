using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Gift-card rows of a receipt (credit used) or payment (cards issued).
    public static class GiftKardexDAL
    {
        public static Guid Insert(GiftKardexModel GiftKardex, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The new id is written onto the caller's model as well as being returned.
            GiftKardex.GGiftKardexID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblGiftKardex (GGiftKardexID, GOperID, OperKind, OperDate, CustomerGiftCardID, GiftCardNo, GiftUnitPrice, SaderePrice, ExpireDate, ExpireTime, GGiftPayAccID, " +
                "GGiftPayTafzilID, GGiftPayTafzilID5, GGiftPayTafzilID6, GCreatedBy, GLastUpdatedBy, LastUpdatedDate) VALUES (@GGiftKardexID, @GOperID, @OperKind, @OperDate, @CustomerGiftCardID, " +
                "@GiftCardNo, @GiftUnitPrice, @SaderePrice, @ExpireDate, @ExpireTime, @GGiftPayAccID, @GGiftPayTafzilID, @GGiftPayTafzilID5, @GGiftPayTafzilID6, @GCreatedBy, @GLastUpdatedBy, @LastUpdatedDate)",
                GiftKardex, SqlCon, SqlTran, DatabaseName);
            // The card is tied to this document only while it has no GOperID. A card already tied
            // to another document keeps that link, so the first document to use a card owns it.
            DbHelper.Execute("UPDATE tblCustomerGiftCard SET GOperID = @GOperID WHERE CustomerGiftCardID = @CustomerGiftCardID AND GOperID IS NULL", GiftKardex, SqlCon, SqlTran, DatabaseName);
            return GiftKardex.GGiftKardexID;
        }

        public static void DeleteByGOperID(Guid GOperID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblGiftKardex WHERE GOperID = @GOperID", new { GOperID }, SqlCon, SqlTran, DatabaseName);
        }

        // The cards that the document issued.
        public static void DeleteCustomerGiftCardByGOperID(Guid GOperID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // This includes the cards tied to the document by Insert.
            DbHelper.Execute("DELETE FROM tblCustomerGiftCard WHERE GOperID = @GOperID", new { GOperID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<GiftKardexModel> SelectAllByGOperID(Guid GOperID, byte OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The same document can hold rows of more than one OperKind; only the given kind is
            // returned, in card-number order.
            return DbHelper.Select<GiftKardexModel>("SELECT * FROM tblGiftKardex WHERE GOperID = @GOperID AND OperKind = @OperKind ORDER BY GiftCardNo", new { GOperID, OperKind },
                SqlCon, SqlTran, DatabaseName);
        }
    }
}
