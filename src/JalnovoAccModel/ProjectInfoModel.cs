/*
 * Plain record of one project: code, name, a GSubDetailID link, text fields, a decimal
 * ProjectPrice and a GCompanyID.
 */
using System;

namespace JalnovoAccModel
{
    public class ProjectInfoModel
    {
        public Guid GProjectInfoID { get; set; }
        public string ProjectInfoCode { get; set; }
        public string ProjectInfoName { get; set; }
        public Guid GSubDetailID { get; set; }
        public string KarfarmaName { get; set; }
        public string NazerTarh { get; set; }
        public string Moshaver { get; set; }
        /// <summary>
        /// FromDate and ToDate are strings; neither their format nor their order is checked here.
        /// </summary>
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public decimal ProjectPrice { get; set; }
        public string GharardadNo { get; set; }
        public string pDescription { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
