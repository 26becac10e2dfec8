using System;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Gift cards given to customers; GOperID is the document that issued the card (set by its first gift kardex row).
    public static class CustomerGiftCardDAL
    {
        public static Guid Insert(CustomerGiftCardModel CustomerGiftCard, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            CustomerGiftCard.CustomerGiftCardID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCustomerGiftCard (CustomerGiftCardID, GiftCardNo, AwardRemainCount, AwardUnitPrice, ExpireDate, ExpireTime, GCreatedBy, CreatedDate, GLastUpdatedBy, LastUpdatedDate) " +
                "VALUES (@CustomerGiftCardID, @GiftCardNo, @AwardRemainCount, @AwardUnitPrice, @ExpireDate, @ExpireTime, @GCreatedBy, @CreatedDate, @GLastUpdatedBy, @LastUpdatedDate)",
                CustomerGiftCard, SqlCon, SqlTran, DatabaseName);
            return CustomerGiftCard.CustomerGiftCardID;
        }
    }
}
