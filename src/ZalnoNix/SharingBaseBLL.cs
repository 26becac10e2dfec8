/*
 * Hands SharingBaseDAL's full list of SharingBaseModel records to callers, passing DatabaseName
 * straight through.
 */
using System.Data.SqlClient;
using System.ComponentModel;
using JalnovoAccData;
using JalnovoAccModel;

namespace ZalnoNix
{
    [DataObjectAttribute()]
    public class SharingBaseBLL
    {
        public System.Collections.Generic.List<SharingBaseModel> SelectAll(string DatabaseName = ""/*0.4.0.7*/)
        {
            return SharingBaseDAL.SelectAll(DatabaseName: DatabaseName);
        }
    }
}
