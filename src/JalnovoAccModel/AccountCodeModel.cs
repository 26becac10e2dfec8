/*
 * Holds one account record: GAccID with code and name, a Credit amount, the byte fields TempKind,
 * CredKind and AccKind, a parent link through GParentID with AccLevel, the owning company, and the
 * UseBabat and UseMaliat switches.
 */
using System;

namespace JalnovoAccModel
{
    public class AccountCodeModel
    {
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public decimal Credit { get; set; }
        public byte TempKind { get; set; }
        public byte CredKind { get; set; }
        public byte AccKind { get; set; }
        public Guid GParentID { get; set; }
        public int AccLevel { get; set; }
        public bool Status { get; set; }
        public Guid GCompanyID { get; set; }
        public int TaraznameId { get; set; }
        public bool UseBabat { get; set; }
        public bool UseMaliat { get; set; }
    }
}
