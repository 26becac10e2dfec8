/*
 * Aggregate for one Pardakht: header fields, three money sources (cash, bank and an Other
 * account), each with its own currency Guid and rate, a Sanad link and the child lists that
 * callers fill. Every list property starts as an empty list, so a new instance can be enumerated
 * or appended to without a null check, while the nested cash, accountNo and sanad objects start as
 * null.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class PardakhtModel
    {
        public Guid GPardakhtID { get; set; }
        public string PardakhtNo { get; set; }
        public string AtfNo { get; set; }
        /// <summary>
        /// PardakhtDate, CreatedDate and LastUpdatedDate are strings; this class neither parses nor
        /// checks their format.
        /// </summary>
        public string PardakhtDate { get; set; }
        public string Description { get; set; }
        public int FinancialYear { get; set; }
        public byte OperKind { get; set; }
        public bool IsRequest { get; set; }
        public Guid GCashID { get; set; }
        public CashModel cash { get; set; }
        public decimal CashPrice { get; set; }
        public Guid GCurrencyTypeIDNaghd { get; set; }
        public decimal CurrencyPriceNaghd { get; set; }
        public decimal CurrencyRateNaghd { get; set; }
        public Guid GBankID { get; set; }
        public AccountNoModel accountNo { get; set; }
        public decimal BankPrice { get; set; }
        public string PeygiriNo { get; set; }
        public Guid GCurrencyTypeIDBank { get; set; }
        public decimal CurrencyPriceBank { get; set; }
        public decimal CurrencyRateBank { get; set; }
        public Guid OtherGAccID { get; set; }
        public Guid OtherGTafzilID { get; set; }
        public Guid OtherGTafzilID5 { get; set; }
        public Guid OtherGTafzilID6 { get; set; }
        public Guid GCurrencyTypeIDOther { get; set; }
        public decimal CurrencyRateOther { get; set; }
        /// <summary>
        /// GSanadID and SanadNo sit beside the sanad object, and nothing here keeps them in step
        /// with it.
        /// </summary>
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        public SanadModel sanad { get; set; }
        public bool RegSanadDateNo { get; set; }
        public Guid GCompanyID { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public List<PardakhtDetailModel> lstPardakhtDetail { get; set; } = new List<PardakhtDetailModel>();
        public List<CheckDetailModel> lstCheckDetail { get; set; } = new List<CheckDetailModel>();
        /// <summary>
        /// lstCheckDetail, lstAllCheckDetail and lstDeletedCheckDetail are separate lists of the
        /// same type; adding to one leaves the others untouched, and the same holds for the three
        /// ChkdModel lists.
        /// </summary>
        public List<CheckDetailModel> lstAllCheckDetail { get; set; } = new List<CheckDetailModel>();
        public List<CheckDetailModel> lstDeletedCheckDetail { get; set; } = new List<CheckDetailModel>();
        public List<ChkdModel> lstChkd { get; set; } = new List<ChkdModel>();
        public List<ChkdModel> lstChkd_ALL { get; set; } = new List<ChkdModel>();
        public List<ChkdModel> lstDeletedChkd { get; set; } = new List<ChkdModel>();
        public List<KasrDetailModel> lstKasrDetail { get; set; } = new List<KasrDetailModel>();
        public List<GiftKardexModel> LstGiftKardex { get; set; } = new List<GiftKardexModel>();
        /// <summary>
        /// The initializers run only at construction, so a caller or deserializer that assigns null
        /// replaces the empty list with null.
        /// </summary>
        public List<PardakhtToRequestModel> LstPardakhtToRequest { get; set; } = new List<PardakhtToRequestModel>();
    }
}
