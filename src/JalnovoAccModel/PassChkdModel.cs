/*
 * Amounts for one PassChkd under a GTransChkdMasterID, split into cash, bank, Tankhah and Karmozd
 * parts, each decimal next to the object or account Guids it goes with.
 */
using System;

namespace JalnovoAccModel
{
    public class PassChkdModel
    {
        public Guid GPassChkdID { get; set; }
        public Guid GTransChkdMasterID { get; set; }
        public decimal CashPrice { get; set; }
        public CashModel Cash { get; set; }
        public decimal BankPrice { get; set; }
        public string FishNo { get; set; }
        public AccountNoModel AccountNo { get; set; }
        public decimal TankhahPrice { get; set; }
        public TanKhahModel Tankhah { get; set; }
        /// <summary>
        /// Nothing here checks that the four prices add up to any total.
        /// </summary>
        public decimal KarmozdPrice { get; set; }
        public Guid GKarmozdAccID { get; set; }
        public Guid GKarmozdTafzilID { get; set; }
        public Guid GKarmozdTafzilID5 { get; set; }
        public Guid GKarmozdTafzilID6 { get; set; }
    }
}
