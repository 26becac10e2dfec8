/*
 * A Tankhah with its name, a decimal FirstPrice, an account Guid with three GTafzil Guids, and its
 * GCompanyID.
 */
using System;

namespace JalnovoAccModel
{
    public class TanKhahModel
    {
        public Guid GTankhahID { get; set; }
        public string TankhahName { get; set; }
        public decimal FirstPrice { get; set; }
        public Guid GAccID { get; set; }
        public Guid GTafzilID { get; set; }
        public Guid GTafzilID5 { get; set; }
        public Guid GTafzilID6 { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
