/*
 * Holds minimal mapping input: an account, a required TaxonomyLineID, a descendant flag and an int
 * priority.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialSimpleAccountMappingModel
    {
        public Guid GAccID { get; set; }
        public Guid TaxonomyLineID { get; set; }
        public bool IncludeDescendants { get; set; }
        public int Priority { get; set; }
    }
}
