/*
 * A Tankhah cost document: header fields, a Sanad link, audit and approval stamps, the Tankhah it
 * draws on and its cost lines.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class TankhahCostModel
    {
        public Guid GTankhahCostID { get; set; }
        public Guid GTankhahID { get; set; }
        public string TankhahName { get; set; }
        public string TankhahCostNo { get; set; }
        public string CreateDate { get; set; }
        public string TankhahDesc { get; set; }
        /// <summary>
        /// IsDetail is a plain flag; this class does not tie it to whether lstTankhahCostDetail has
        /// items.
        /// </summary>
        public bool IsDetail { get; set; }
        public int FinancialYear { get; set; }
        public Guid GSanadId { get; set; }
        public string SanadNo { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public Guid OkBy { get; set; }
        public string OkDate { get; set; }
        /// <summary>
        /// Tankhah starts as null, while lstTankhahCostDetail starts as an empty list.
        /// </summary>
        public TanKhahModel Tankhah { get; set; }
        public List<TankhahCostDetailModel> lstTankhahCostDetail { get; set; } = new List<TankhahCostDetailModel>();
    }
}
