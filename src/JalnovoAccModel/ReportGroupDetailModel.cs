/*
 * Member row placing one GAccID account into the group with GReportGroupID.
 */
using System;

namespace JalnovoAccModel
{
    public class ReportGroupDetailModel
    {
        public Guid GReportGroupDetailID { get; set; }
        public Guid GReportGroupID { get; set; }
        public Guid GAccID { get; set; }
    }
}
