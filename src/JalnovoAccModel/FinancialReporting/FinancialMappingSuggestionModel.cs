/*
 * Holds one proposed link from an account to a taxonomy line, with an int Confidence, a reason and
 * a conflict flag; TaxonomyLineID is not nullable here, so every suggestion names a line.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialMappingSuggestionModel
    {
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string LineTitleFa { get; set; }
        public int Confidence { get; set; }
        public string Reason { get; set; }
        public bool HasConflict { get; set; }
    }
}
