/*
 * Holds a currency type with a name and a second name in CurrencyTypeEName, kept per company.
 */
using System;

namespace JalnovoAccModel
{
    public class CurrencyTypeModel
    {
        public Guid GCurrencyTypeID { get; set; }
        public string CurrencyTypeName { get; set; }
        public string CurrencyTypeEName { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
