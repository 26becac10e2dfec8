/*
 * Links an int FormsID to an account GAccID under its own GFormsToTblCoding key, with a
 * description.
 */
using System;

namespace JalnovoAccModel
{
    public class FormsToTblCodingModel
    {
        public Guid GFormsToTblCoding { get; set; }
        public int FormsID { get; set; }
        public Guid GAccID { get; set; }
        public string Description { get; set; }
    }
}
