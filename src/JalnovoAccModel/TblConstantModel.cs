/*
 * Company text fields for one GCompanyID under the Guid cID; every field is a string with no
 * format checks, gendate included.
 */
using System;

namespace JalnovoAccModel
{
    public class TblConstantModel
    {
        public Guid cID { get; set; }
        public string genno { get; set; }
        public string workno { get; set; }
        public string workname { get; set; }
        public string bossname { get; set; }
        public string addr { get; set; }
        public string actkind { get; set; }
        public string taxfield { get; set; }
        public string city { get; set; }
        public string gendate { get; set; }
        public string genplace { get; set; }
        public string tel { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
