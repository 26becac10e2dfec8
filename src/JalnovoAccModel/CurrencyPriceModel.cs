/*
 * Holds the Price of one currency type as of an EffectiveDate string, kept per company.
 */
using System;

namespace JalnovoAccModel
{
    public class CurrencyPriceModel
    {
        public Guid GCurrencyPriceID { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public string EffectiveDate { get; set; }
        public decimal Price { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
