/*
 * Holds one GCustomerID for a VizitorModel's lstVisitorToCustomer list.
 */
using System;

namespace JalnovoAccModel
{
    public class VisitorToCustomerModel
    {
        public Guid GCustomerID { get; set; }
    }
}
