/*
 * Describes one bank account entry with three parallel sets, each made of an account id plus
 * SubDetail ids suffixed 4, 5 and 6. One set is under GBankID, one under GAccID and one under
 * GDarjID, and the YearMonth and Ask56 flags follow.
 */
using System;

namespace JalnovoAccModel
{
    public class AccountNoModel
    {
        public Guid GAccountId { get; set; }
        public string AccountName { get; set; }
        public Guid GBankID { get; set; }
        public Guid GBankSubDetailID4 { get; set; }
        public Guid GBankSubDetailID5 { get; set; }
        public Guid GBankSubDetailID6 { get; set; }
        public Guid GAccID { get; set; }
        public Guid GAccSubDetailID4 { get; set; }
        public Guid GAccSubDetailID5 { get; set; }
        public Guid GAccSubDetailID6 { get; set; }
        public Guid GDarjID { get; set; }
        public Guid GDarjSubDetailID4 { get; set; }
        public Guid GDarjSubDetailID5 { get; set; }
        public Guid GDarjSubDetailID6 { get; set; }
        public bool YearMonth { get; set; }
        public bool Ask56 { get; set; }
    }
}
