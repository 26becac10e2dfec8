/*
 * Holds one detail group: a Guid key, name, description, a byte GroupTypeCode, and a lower and an
 * upper sub-detail code, both kept as strings.
 */
using System;

namespace JalnovoAccModel
{
    public class DetailGroupModel
    {
        public Guid GDetailID { get; set; }
        public string DetailName { get; set; }
        public string MinSubDetailCode { get; set; }
        public string MaxSubDetailCode { get; set; }
        public string Description { get; set; }
        public byte GroupTypeCode { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
