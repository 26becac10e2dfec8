/*
 * Gathers a whole Daryaft: header fields, the Naghd part through Cash and CashPrice, the bank part
 * through accountNo, FishNo and FishPrice, and an Other account part, each with its own currency
 * settings. It also holds TotPrice, the Sanad, OkBy and OkDate, and child lists for detail lines,
 * KartKhan lines, Chkd records, Kasr lines and kardex entries.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class DaryaftModel
    {
        public Guid GDaryaftID { get; set; }
        public string DaryaftNo { get; set; }
        public string AtfNo { get; set; }
        public string DaryaftDate { get; set; }
        public string Description { get; set; }
        public int FinancialYear { get; set; }
        public byte OperKind { get; set; }
        public Guid GCashID { get; set; }
        public CashModel Cash { get; set; }
        public decimal CashPrice { get; set; }
        public Guid GCurrencyTypeIDNaghd { get; set; }
        public decimal CurrencyPriceNaghd { get; set; }
        public decimal CurrencyRateNaghd { get; set; }
        public Guid GBankID { get; set; }
        public AccountNoModel accountNo { get; set; }
        public string FishNo { get; set; }
        public decimal FishPrice { get; set; }
        public Guid GCurrencyTypeIDBank { get; set; }
        public decimal CurrencyPriceBank { get; set; }
        public decimal CurrencyRateBank { get; set; }
        public Guid OtherGAccID { get; set; }
        public Guid OtherGTafzilID { get; set; }
        public Guid OtherGTafzilID5 { get; set; }
        public Guid OtherGTafzilID6 { get; set; }
        public decimal OtherPrice { get; set; }
        public Guid GCurrencyTypeIDOther { get; set; }
        /// <summary>
        /// The Other part has a currency type and a rate but no currency price property, unlike the
        /// Naghd and bank parts.
        /// </summary>
        public decimal CurrencyRateOther { get; set; }
        public decimal TotPrice { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        public SanadModel sanad { get; set; }
        public bool IsOffline { get; set; }
        public bool RegSanadDateNo { get; set; }
        public Guid CreatedBy { get; set; }
        public string RegDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public Guid OkBy { get; set; }
        public string OkDate { get; set; }
        /// <summary>
        /// All child lists and LoyalCardex start as empty objects, while Cash, accountNo and sanad
        /// start null.
        /// </summary>
        public List<DaryaftDetailModel> lstDaryaftDetail { get; set; } = new List<DaryaftDetailModel>();
        public List<DaryaftKartKhanModel> lstDaryaftKartKhan { get; set; } = new List<DaryaftKartKhanModel>();
        public List<ChkdModel> lstChkd { get; set; } = new List<ChkdModel>();
        /// <summary>
        /// lstChkd, lstChkd_All and lstDeletedChkd are three separate lists of the same ChkdModel
        /// type.
        /// </summary>
        public List<ChkdModel> lstChkd_All { get; set; } = new List<ChkdModel>();
        public List<ChkdModel> lstDeletedChkd { get; set; } = new List<ChkdModel>();
        public List<KasrDetailModel> lstKasrDetail { get; set; } = new List<KasrDetailModel>();
        public LoyalKardexModel LoyalCardex { get; set; } = new LoyalKardexModel();
        public List<GiftKardexModel> LstGiftKardex { get; set; } = new List<GiftKardexModel>();
    }
}
