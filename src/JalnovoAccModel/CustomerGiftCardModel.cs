/*
 * Holds a gift card by GiftCardNo, with AwardRemainCount awards left at AwardUnitPrice each, an
 * expiry split into date and time strings, and created and updated stamps.
 */
using System;

namespace JalnovoAccModel
{
    public class CustomerGiftCardModel
    {
        public Guid CustomerGiftCardID { get; set; }
        public string GiftCardNo { get; set; }
        public int AwardRemainCount { get; set; }
        public decimal AwardUnitPrice { get; set; }
        public string ExpireDate { get; set; }
        public string ExpireTime { get; set; }
        public Guid GCreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid GLastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
    }
}
