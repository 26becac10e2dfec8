/*
 * Holds an Ebtal record for one cheque: its date, CheckSerial, cheque date, amount and
 * description, the GAcc and GPar account ids each with three SubDetail ids, the resulting Sanad,
 * and created and updated stamps.
 */
using System;

namespace JalnovoAccModel
{
    public class ChkpEbtalModel
    {
        public Guid GEbtalID { get; set; }
        public string EbtalDate { get; set; }
        public int CheckSerial { get; set; }
        public string CheckDate { get; set; }
        public double CheckPrice { get; set; }
        public string Description { get; set; }
        public int OperKind { get; set; }
        public int PardakhtTypeCode { get; set; }
        /// <summary>
        /// YearMonth is a bool here, as it is in AccountNoModel.
        /// </summary>
        public bool YearMonth { get; set; }
        public Guid GAccID { get; set; }
        public Guid GAccSubDetailID4 { get; set; }
        public Guid GAccSubDetailID5 { get; set; }
        public Guid GAccSubDetailID6 { get; set; }
        public Guid GParAccID { get; set; }
        public Guid GParSubDetailId { get; set; }
        public Guid GParSubDetailId5 { get; set; }
        public Guid GParSubDetailId6 { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        public Guid GCompanyID { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        /// <summary>
        /// SanadM is created as an empty SanadModel, so reading it on a new instance never hits
        /// null.
        /// </summary>
        public SanadModel SanadM { get; set; } = new SanadModel();
    }
}
