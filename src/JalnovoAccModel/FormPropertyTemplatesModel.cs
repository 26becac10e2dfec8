/*
 * Names one form template by GTmplID, with its NameSpace, FormName and a GuCode Guid.
 */
using System;

namespace JalnovoAccModel
{
    public class FormPropertyTemplatesModel
    {
        public Guid GTmplID { get; set; }
        public string NameSpace { get; set; }
        public string FormName { get; set; }
        public Guid GuCode { get; set; }
    }
}
