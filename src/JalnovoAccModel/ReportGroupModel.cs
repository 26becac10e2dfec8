/*
 * A report group's header and its member rows; lstReportGroupDetail starts empty, so rows can be
 * appended at once.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class ReportGroupModel
    {
        public Guid GReportGroupID { get; set; }
        public string ReportGroupNo { get; set; }
        public string ReportGroupName { get; set; }
        public byte ReportGroupType { get; set; }
        public Guid GCompanyID { get; set; }
        public List<ReportGroupDetailModel> lstReportGroupDetail { get; set; } = new List<ReportGroupDetailModel>();
    }
}
