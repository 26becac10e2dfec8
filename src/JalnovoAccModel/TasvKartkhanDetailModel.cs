/*
 * One line of a TasvKartkhan: an account, three GSubDetailID Guids, a decimal Price and a
 * description.
 */
using System;

namespace JalnovoAccModel
{
    public class TasvKartkhanDetailModel
    {
        public Guid TasvKartkhanDetailID { get; set; }
        public Guid TasvKartkhanID { get; set; }
        public Guid GAccID { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GSubDetailID5 { get; set; }
        public Guid GSubDetailID6 { get; set; }
        public decimal Price { get; set; }
        public string Description { get; set; }
    }
}
