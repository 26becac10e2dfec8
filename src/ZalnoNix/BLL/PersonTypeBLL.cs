/*
 * Returns the list from PersonTypeDAL.SelectAll for the optional DatabaseName as is, adding no
 * logic and keeping no state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccModel;
using JalnovoAccData;

namespace ZalnoNix
{
    /// <summary>
    /// Business operations for PersonType objects.
    /// </summary>
    [DataObject]
    public class PersonTypeBLL
    {
        public List<PersonTypeModel> SelectAll(string DatabaseName = "")
        {
            return PersonTypeDAL.SelectAll(DatabaseName: DatabaseName);
        }

    }    
}
