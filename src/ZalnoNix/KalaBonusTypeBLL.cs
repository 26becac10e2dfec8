/*
 * Exposes the KalaBonusType list from KalaBonusTypeDAL for reading only; there is no insert,
 * update or delete, and no connection is opened here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// Summary description for KalaBonusTypeBLL
    /// </summary>
    [DataObject]
    public class KalaBonusTypeBLL
    {
        public List<KalaBonusTypeModel> SelectAll()
        {
            return KalaBonusTypeDAL.SelectAll();
        }
        public KalaBonusTypeBLL()
        {
        }

    }
}
