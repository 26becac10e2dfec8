/*
 * Holds one sharh text with its Guid key and company ID.
 */
using System;

namespace JalnovoAccModel
{
    public class SharhModel
    {
        public Guid GsharhID { get; set; }
        public string sharh { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
