/*
 * Links an int FormsID to a GBabatID Guid.
 */
using System;

namespace JalnovoAccModel
{
    public class FormsToBabatModel
    {
        public int FormsID { get; set; }
        public Guid GBabatID { get; set; }
    }
}
