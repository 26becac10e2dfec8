/*
 * A Sanad header and its rows, kept in lstSanadrad, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class SanadModel
    {
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        public string SanadDate { get; set; }
        public string SanadDesc { get; set; }
        public int FinancialYear { get; set; }
        /// <summary>
        /// Status is a string while OperKind is a byte; neither is checked against a set of values.
        /// </summary>
        public string Status { get; set; }
        public Guid GOperID { get; set; }
        public byte OperKind { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public Guid OkBy { get; set; }
        public string OkDate { get; set; }
        /// <summary>
        /// Count is a stored number, not computed from lstSanadrad, so the two can differ.
        /// </summary>
        public int Count { get; set; }
        public string OperKindName { get; set; }
        public int Fasl { get; set; }
        public List<SanadradModel> lstSanadrad { get; set; } = new List<SanadradModel>();
    }
}
