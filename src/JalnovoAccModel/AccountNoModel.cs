using System;

namespace JalnovoAccModel
{
    public class AccountNoModel
    {
        public Guid GAccountID { get; set; }
        public Guid GBankID { get; set; }
        public Guid GBankSubDetailID4 { get; set; }
        public Guid GBankSubDetailID5 { get; set; }
        public Guid GBankSubDetailID6 { get; set; }
        public Guid GAccSubDetailID4 { get; set; }
        public Guid GAccSubDetailID5 { get; set; }
        public Guid GAccSubDetailID6 { get; set; }
        public bool YearMonth { get; set; }
        public bool Ask56 { get; set; }
    }
}
