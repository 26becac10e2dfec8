/*
 * Ties a customer GCustomerID to an int PersonTypeID under its own Guid key.
 */
using System;

namespace JalnovoAccModel
{
    public class CustomerToPersoModel
    {
        public Guid GCustomerToPersonID { get; set; }
        public Guid GCustomerID { get; set; }
        public int PersonTypeID { get; set; }
    }
}
