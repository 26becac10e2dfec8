/*
 * One row of a Sanad: the account with its code, name and kind, three GSubDetailID Guids, Debit
 * and Credit amounts, currency fields and tax codes.
 */
using System;

namespace JalnovoAccModel
{
    public class SanadradModel
    {
        public Guid GSanadID { get; set; }
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public byte AccKind { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GSubDetailID5 { get; set; }
        public Guid GSubDetailID6 { get; set; }
        /// <summary>
        /// Debit and Credit are separate decimals; nothing here stops both being set or checks that
        /// a Sanad's rows balance.
        /// </summary>
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public string Description { get; set; }
        public int SerialId { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public string CurrencyTypeName { get; set; }
        public decimal CurrencyPrice { get; set; }
        public decimal CurrencyRate { get; set; }
        /// <summary>
        /// ArticleTypeCode, VatKind and MashmolKind are int here, while TankhahCostDetailModel
        /// holds VatKind and MashmolKind as byte, so copying from this class to that one needs an
        /// explicit cast.
        /// </summary>
        public int ArticleTypeCode { get; set; }
        public int VatKind { get; set; }
        public int MashmolKind { get; set; }
        public Guid GSubDetailIDVAT { get; set; }
    }
}
