/*
 * Links a GAccountID and a TerminalNo string to an account GAccID and the three Guid slots
 * GTafzilID, GTafzilID5 and GTafzilID6.
 */
using System;

namespace JalnovoAccModel
{
    public class KartkhanModel
    {
        public Guid GKartkhanID { get; set; }
        public Guid GAccountID { get; set; }
        public string TerminalNo { get; set; }
        public Guid GAccID { get; set; }
        public Guid GTafzilID { get; set; }
        public Guid GTafzilID5 { get; set; }
        public Guid GTafzilID6 { get; set; }
    }
}
