/*
 * Holds one line under a GPardakhtDaryaftID, with an int OperKindID, an account and three tafzil
 * slots, an amount with its currency fields, a description and the company.
 */
using System;

namespace JalnovoAccModel
{
    public class KasrDetailModel
    {
        public Guid GKasrDetailID { get; set; }
        public Guid GPardakhtDaryaftID { get; set; }
        public int OperKindID { get; set; }
        public Guid GAccID { get; set; }
        public Guid GTafzilID { get; set; }
        public Guid GTafzilID5 { get; set; }
        public Guid GTafzilID6 { get; set; }
        /// <summary>
        /// Price, CurrencyPrice and CurrencyRate are stored independently; nothing here multiplies
        /// or checks them against each other.
        /// </summary>
        public decimal Price { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public decimal CurrencyPrice { get; set; }
        public decimal CurrencyRate { get; set; }
        public string Description { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
