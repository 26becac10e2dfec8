using System;

namespace UserAccessModel
{
    // a user under another user (GuCode)
    public class TUA_ChildUserModel
    {
        public Guid GChildUserID { get; set; }
        public Guid GuCode { get; set; }
        /// <summary>
        /// ChildGuCode is the user placed under GuCode; GChildUserID is the key of the link itself.
        /// </summary>
        public Guid ChildGuCode { get; set; }
    }
}
