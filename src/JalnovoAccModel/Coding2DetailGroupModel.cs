using System;

namespace JalnovoAccModel
{
    // a detail group that an account takes its detail accounts from
    public class Coding2DetailGroupModel
    {
        public Guid GCoding2DetailGroupID { get; set; }
        public Guid GAccID { get; set; }
        public Guid GDetailID { get; set; }
    }
}
