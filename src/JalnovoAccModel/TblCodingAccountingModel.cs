/*
 * One account node keyed both by Guid and by int, with its code, name, parent keys in both forms
 * and an int AccLevel.
 */
using System;

namespace JalnovoAccModel
{
    public class TblCodingAccountingModel
    {
        public Guid GAccID { get; set; }
        public int AccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public Guid GParentID { get; set; }
        public int ParentID { get; set; }
        public int AccLevel { get; set; }
    }
}
