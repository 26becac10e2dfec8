/*
 * Header of a Tasv for one Kartkhan, with a Sanad link, creation and update stamps as Guid and
 * string pairs, and its lines in LstTasvKartkhanDetail.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class TasvKartkhanModel
    {
        public Guid GTasvID { get; set; }
        public Guid GKartkhanID { get; set; }
        public string KartkhanName { get; set; }
        public string TasvNo { get; set; }
        public string TasvDate { get; set; }
        public string TasvDescription { get; set; }
        public int FinancialYear { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        public Guid TasvCreatedBy { get; set; }
        public string TasvCreatedDate { get; set; }
        public Guid TasvUpdatedBy { get; set; }
        public string TasvUpdatedDate { get; set; }
        /// <summary>
        /// The list starts empty, and nothing here copies GTasvID into each line's TasvKartkhanID.
        /// </summary>
        public List<TasvKartkhanDetailModel> LstTasvKartkhanDetail { get; set; } = new List<TasvKartkhanDetailModel>();
    }
}
