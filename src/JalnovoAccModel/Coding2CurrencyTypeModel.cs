/*
 * Links an account GAccID to a currency type GCurrencyTypeID within one company.
 */
using System;

namespace JalnovoAccModel
{
    public class Coding2CurrencyTypeModel
    {
        public Guid GCoding2CurrencyTypelID { get; set; }
        public Guid GAccID { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
