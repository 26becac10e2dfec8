/*
 * Holds one DastehCheck record and the CheckDetailModel rows that belong to it.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class DastehCheckModel
    {
        public Guid GCheckId { get; set; }
        public Guid GAccountId { get; set; }
        public byte DasteCheckType { get; set; }
        public string CreateDate { get; set; }
        public byte CheckType { get; set; }
        /// <summary>
        /// SerialFrom and SerialTo are plain ints, and nothing here checks that SerialFrom is not
        /// above SerialTo.
        /// </summary>
        public int SerialFrom { get; set; }
        public int SerialTo { get; set; }
        public string Description { get; set; }
        public Guid GCompanyID { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add or loop without a null check.
        /// </summary>
        public List<CheckDetailModel> lstCheckDetail { get; set; } = new List<CheckDetailModel>();
    }
}
