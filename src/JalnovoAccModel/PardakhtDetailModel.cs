/*
 * One line of a PardakhtModel's lstPardakhtDetail: an account Guid with three GTafzil Guids, a
 * decimal Price, currency fields and description texts, all unchecked auto-properties.
 */
using System;

namespace JalnovoAccModel
{
    public class PardakhtDetailModel
    {
        public Guid GPardakhtDetailID { get; set; }
        public Guid GPardakhtID { get; set; }
        public Guid GAccID { get; set; }
        public Guid GTafzilID { get; set; }
        public Guid GTafzilID5 { get; set; }
        public Guid GTafzilID6 { get; set; }
        public string SubDetailName { get; set; }
        public decimal Price { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        /// <summary>
        /// CurrencyPrice, CurrencyRate and Price are stored independently; nothing here multiplies
        /// one by another.
        /// </summary>
        public decimal CurrencyPrice { get; set; }
        public decimal CurrencyRate { get; set; }
        public string Description { get; set; }
        public string pDescription { get; set; }
        public byte ArticleTypeCode { get; set; }
    }
}
