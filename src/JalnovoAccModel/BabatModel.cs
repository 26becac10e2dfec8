/*
 * Holds a Babat entry: its Guid key and BabatName, which is the name UserToBabatDAL sorts on.
 */
using System;

namespace JalnovoAccModel
{
    public class BabatModel
    {
        public Guid GBabatID { get; set; }
        public string BabatName { get; set; }
    }
}
