/*
 * A detail row under GDetailID with code, name, Status text and a cost kind held both as an int
 * CostKindID and a Guid GCostKindID.
 */
using System;

namespace JalnovoAccModel
{
    public class SubDetailGroupModel
    {
        public Guid GSubDetailID { get; set; }
        public Guid GDetailID { get; set; }
        public string SubDetailCode { get; set; }
        public string SubDetailName { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public int CostKindID { get; set; }
        public Guid GCostKindID { get; set; }
        public Guid GCompanyID { get; set; }
        public Guid CreatedBy { get; set; }
        /// <summary>
        /// The audit dates are nullable DateTime, so they read null until set.
        /// </summary>
        public DateTime? CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public DateTime? LastUpdatedDate { get; set; }
    }
}
