/*
 * Holds one line of a Daryaft, linked by GDaryaftID. The line names an account with three Tafzil
 * ids and the Tafzil name, a Price, and the currency type, amount and rate that go with it.
 */
using System;

namespace JalnovoAccModel
{
    public class DaryaftDetailModel
    {
        public Guid GDaryaftDetailID { get; set; }
        public Guid GDaryaftID { get; set; }
        public Guid GAccID { get; set; }
        public Guid GTafzilID { get; set; }
        public Guid GTafzilID5 { get; set; }
        public Guid GTafzilID6 { get; set; }
        public string TafzilName { get; set; }
        public decimal Price { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public decimal CurrencyPrice { get; set; }
        public decimal CurrencyRate { get; set; }
        public string pDescription { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
