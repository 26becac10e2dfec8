/*
 * Link row pairing a user's GuCode with one GBabatID.
 */
using System;

namespace JalnovoAccModel
{
    public class UserToBabatModel
    {
        public Guid GUserToBabatID { get; set; }
        public Guid GuCode { get; set; }
        public Guid GBabatID { get; set; }
    }
}
