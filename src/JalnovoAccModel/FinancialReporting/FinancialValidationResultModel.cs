/*
 * Holds the result of one validation rule on one run: left and right amounts, a stored
 * DifferenceAmount and IsPassed, none of which is computed here.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialValidationResultModel
    {
        public Guid ReportingRunID { get; set; }
        public Guid ValidationRuleID { get; set; }
        public string RuleCode { get; set; }
        public string TitleFa { get; set; }
        public byte SeverityCode { get; set; }
        public decimal LeftAmount { get; set; }
        public decimal RightAmount { get; set; }
        public decimal DifferenceAmount { get; set; }
        public bool IsPassed { get; set; }
    }
}
