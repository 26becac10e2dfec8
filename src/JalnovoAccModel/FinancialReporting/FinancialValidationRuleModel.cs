/*
 * Defines one check between two taxonomy lines, named by code and joined by an OperatorCode
 * string, with a decimal tolerance, byte severity, sort order and active flag.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialValidationRuleModel
    {
        public Guid ValidationRuleID { get; set; }
        public Guid TaxonomyVersionID { get; set; }
        public string RuleCode { get; set; }
        public string TitleFa { get; set; }
        public string LeftLineCode { get; set; }
        /// <summary>
        /// Free text; this class enforces no set of allowed operators.
        /// </summary>
        public string OperatorCode { get; set; }
        public string RightLineCode { get; set; }
        public decimal ToleranceAmount { get; set; }
        public byte SeverityCode { get; set; }
        public int SortOrder { get; set; }
        public bool IsActive { get; set; }
    }
}
