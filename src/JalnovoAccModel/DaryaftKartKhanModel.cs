/*
 * Holds one KartKhan entry inside a Daryaft: the KartKhan id, name and TerminalNo, KartkhanPrice,
 * CardNo, and the TransDate and TransNo strings.
 */
using System;

namespace JalnovoAccModel
{
    public class DaryaftKartKhanModel
    {
        public Guid DaryaftKartKhanId { get; set; }
        public Guid GDaryaftId { get; set; }
        public Guid GKartKhanID { get; set; }
        public string KartKhanName { get; set; }
        public string TerminalNo { get; set; }
        public decimal KartkhanPrice { get; set; }
        public string CardNo { get; set; }
        public string TransDate { get; set; }
        public string TransNo { get; set; }
    }
}
