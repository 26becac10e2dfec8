/*
 * User key GuCode and UserName, as read by TUA_UserDAL.SelectAll.
 */
using System;

namespace UserAccessModel
{
    public class TUA_UserModel
    {
        public Guid GuCode { get; set; }
        public string UserName { get; set; }
    }
}
