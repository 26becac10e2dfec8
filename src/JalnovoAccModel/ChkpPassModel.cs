/*
 * Holds a pass record that groups several cheques in lstCheckDetailM under one PassDate and one
 * Sanad. It also has the Chkp56 and ChkpTamin settings and a Tamin account with three SubDetail
 * ids.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class ChkpPassModel
    {
        public Guid GPassID { get; set; }
        public string PassDate { get; set; }
        public string Description { get; set; }
        public Guid GSanadID { get; set; }
        public string SanadNo { get; set; }
        public Guid GCompanyID { get; set; }
        public bool Chkp56 { get; set; }
        public int ChkpTamin { get; set; }
        public Guid GTaminAccId { get; set; }
        public Guid GTaminSubDetailId4 { get; set; }
        public Guid GTaminSubDetailId5 { get; set; }
        public Guid GTaminSubDetailId6 { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public SanadModel SanadM { get; set; } = new SanadModel();
        /// <summary>
        /// SanadM and the cheque list both start non-null, and the list starts empty.
        /// </summary>
        public List<CheckDetailModel> lstCheckDetailM { get; set; } = new List<CheckDetailModel>();
    }
}
