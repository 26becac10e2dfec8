/*
 * Holds a center record keyed by GcbID, with code, name and description, a CenterBaseTypeCode
 * matching CenterBaseTypeModel, overhead rate and percent, GroundLevel, Power, SharingBaseCode and
 * a SubDetail link.
 */
using System;

namespace JalnovoAccModel
{
    public class CenterBaseModel
    {
        public Guid GcbID { get; set; }
        public string cbCode { get; set; }
        public string cbName { get; set; }
        public string cbDesc { get; set; }
        public int CenterBaseTypeCode { get; set; }
        public decimal OverheadRate { get; set; }
        public decimal GroundLevel { get; set; }
        public decimal Power { get; set; }
        public int SharingBaseCode { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GCompanyID { get; set; }
        public decimal OverheadPercent { get; set; }
    }
}
