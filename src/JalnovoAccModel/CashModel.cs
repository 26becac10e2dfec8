/*
 * Holds a cash record with its name, FirstPrice and CurrentPrice, and three posting targets, each
 * an account id with Tafzil ids: GAccID, GAccDarID and GAccVakhId. The GAccVakhId set has no id
 * suffixed 5.
 */
using System;

namespace JalnovoAccModel
{
    public class CashModel
    {
        public Guid GCashID { get; set; }
        public string CashName { get; set; }
        public decimal FirstPrice { get; set; }
        public decimal CurrentPrice { get; set; }
        public Guid GAccID { get; set; }
        public Guid GTafzilID { get; set; }
        public Guid GTafzilID5 { get; set; }
        public Guid GTafzilID6 { get; set; }
        public Guid GAccDarID { get; set; }
        public Guid GDarTafzilID { get; set; }
        public Guid GDarTafzilID5 { get; set; }
        public Guid GDarTafzilID6 { get; set; }
        public Guid GAccVakhId { get; set; }
        public Guid GVakhTafzilId { get; set; }
        public Guid GVakhTafzilId6 { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
