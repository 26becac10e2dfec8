/*
 * Plain data holder for one LoyalKardex row: Guid keys, an OperKind byte code, a FinancialYear and
 * three decimal amounts, with no logic or checks.
 */
using System;

namespace JalnovoAccModel
{
    public class LoyalKardexModel
    {
        public Guid GLoyalKardexID { get; set; }
        public Guid CustomerLoyalCardID { get; set; }
        public Guid GOperID { get; set; }
        public byte OperKind { get; set; }
        public int FinancialYear { get; set; }
        public decimal LoyalPriceSadere { get; set; }
        public decimal WalletPriceSadere { get; set; }
        /// <summary>
        /// TotalPrice is set on its own; nothing here derives it from LoyalPriceSadere and
        /// WalletPriceSadere or keeps the three in step.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public string LkDesc { get; set; }
        public Guid GLoyalPayAccID { get; set; }
        public Guid GLoyalPayTafzilID { get; set; }
        public Guid GLoyalPayTafzilID5 { get; set; }
        public Guid GLoyalPayTafzilID6 { get; set; }
    }
}
