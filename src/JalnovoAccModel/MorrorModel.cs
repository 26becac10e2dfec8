using System;

namespace JalnovoAccModel
{
    // One line of the trial balance: an account, detail account or currency with its opening amounts,
    // turnover in the period and remaining balance.
    public class MorrorModel
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public decimal FirstDebit { get; set; }
        public decimal FirstCredit { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal RemainDebit { get; set; }
        public decimal RemainCredit { get; set; }
        public decimal CurrencyPrice { get; set; }
    }
}
