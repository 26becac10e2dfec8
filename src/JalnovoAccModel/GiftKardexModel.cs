/*
 * Records one operation on a gift card: its operation id, byte OperKind and date, the card and its
 * number, unit price and SaderePrice, expiry, the paying account, and who created and last changed
 * it.
 */
using System;

namespace JalnovoAccModel
{
    public class GiftKardexModel
    {
        public Guid GGiftKardexID { get; set; }
        public Guid GOperID { get; set; }
        public byte OperKind { get; set; }
        public string OperDate { get; set; }
        public Guid CustomerGiftCardID { get; set; }
        public string GiftCardNo { get; set; }
        public decimal GiftUnitPrice { get; set; }
        public decimal SaderePrice { get; set; }
        /// <summary>
        /// Expiry date and time are two separate strings, and the type enforces no format on
        /// either.
        /// </summary>
        public string ExpireDate { get; set; }
        public string ExpireTime { get; set; }
        public Guid GGiftPayAccID { get; set; }
        public Guid GGiftPayTafzilID { get; set; }
        /// <summary>
        /// GGiftPayTafzilID, GGiftPayTafzilID5 and GGiftPayTafzilID6 are three separate Guid slots
        /// that are set on their own.
        /// </summary>
        public Guid GGiftPayTafzilID5 { get; set; }
        public Guid GGiftPayTafzilID6 { get; set; }
        public Guid GCreatedBy { get; set; }
        public Guid GLastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
    }
}
