/*
 * One cost line of a TankhahCostModel: an account with three GSubDetailID Guids and a Price, a
 * second account set under GCustAccId with three GCustSubDetailId Guids, a receipt-stock link with
 * its own price, currency fields and VAT codes.
 */
using System;

namespace JalnovoAccModel
{
    public class TankhahCostDetailModel
    {
        public Guid TankhahCostDetailID { get; set; }
        public Guid GTankhahCostID { get; set; }
        public byte TankhahCostTypeCode { get; set; }
        public Guid GAccID { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GSubDetailID5 { get; set; }
        public Guid GSubDetailID6 { get; set; }
        public decimal Price { get; set; }
        public string FactorNo { get; set; }
        public string Description { get; set; }
        public string ModirDesc { get; set; }
        public Guid GReceiptStockID { get; set; }
        public decimal ReceiptStockPrice { get; set; }
        public Guid GCustAccId { get; set; }
        public Guid GCustSubDetailId4 { get; set; }
        public Guid GCustSubDetailId5 { get; set; }
        public Guid GCustSubDetailId6 { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public decimal CurrencyPrice { get; set; }
        public decimal CurrencyRate { get; set; }
        /// <summary>
        /// VatKind and MashmolKind are bytes here, so each holds 0 to 255.
        /// </summary>
        public byte VatKind { get; set; }
        public byte MashmolKind { get; set; }
        public Guid GSubDetailIDVAT { get; set; }
        public Guid CreatedBy { get; set; }
        /// <summary>
        /// CreatedDate is a non-nullable DateTime, so an unset value reads DateTime.MinValue,
        /// unlike the string dates of TankhahCostModel.
        /// </summary>
        public DateTime CreatedDate { get; set; }
    }
}
