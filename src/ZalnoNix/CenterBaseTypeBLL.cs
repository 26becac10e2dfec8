/*
 * Exposes the CenterBaseTypeModel list from CenterBaseTypeDAL for an optional DatabaseName, with
 * no connection or transaction of its own.
 */
using System.Collections.Generic;

using System.ComponentModel;

using JalnovoAccData;
using JalnovoAccModel;

namespace ZalnoNix
{
    [DataObject]
    public class CenterBaseTypeBLL
    {
        public CenterBaseTypeBLL()
        {
        }
        public List<CenterBaseTypeModel> SelectAll(string DatabaseName = "")
        {
            return CenterBaseTypeDAL.SelectAll(null, null, DatabaseName);
        }
    }


}
