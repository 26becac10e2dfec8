/*
 * Holds a named text Template that belongs to the bank whose BankId it carries.
 */
using System;

namespace JalnovoAccModel
{
    public class BankTemplateModel
    {
        public Guid BankTemplateId { get; set; }
        public Guid BankId { get; set; }
        public string TemplateName { get; set; }
        public string Template { get; set; }
    }
}
