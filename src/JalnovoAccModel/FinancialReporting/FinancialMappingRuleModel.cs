/*
 * Holds one rule in a mapping set that ties an account to an optional taxonomy line, with a byte
 * rule type, a priority and a reason.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialMappingRuleModel
    {
        public Guid MappingRuleID { get; set; }
        public Guid MappingSetID { get; set; }
        public byte RuleTypeCode { get; set; }
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public Guid? TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        /// <summary>
        /// Only a flag; this class does not work out which accounts count as descendants.
        /// </summary>
        public bool IncludeDescendants { get; set; }
        public int Priority { get; set; }
        public string Reason { get; set; }
    }
}
