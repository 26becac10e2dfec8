/*
 * Holds one check type: its Guid key, name, number, description and owning company.
 */
using System;

namespace JalnovoAccModel
{
    public class CheckTypeModel
    {
        public Guid CheckType { get; set; }
        public string CheckName { get; set; }
        public int CheckNo { get; set; }
        public string Description { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
