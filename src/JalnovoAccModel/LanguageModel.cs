/*
 * Names one language by a Guid key and a LanguageDirection string, while the form models carry an
 * int LanguageID.
 */
using System;

namespace JalnovoAccModel
{
    public class LanguageModel
    {
        public Guid LanguageID { get; set; }
        public string LanguageName { get; set; }
        public string LanguageDirection { get; set; }
    }
}
