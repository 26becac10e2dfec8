/*
 * Describes one account that could be placed in a cash-flow line, with a direction code, an
 * amount, the counterpart line code and whether it is resolved.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialCashFlowAccountCandidateModel
    {
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        /// <summary>
        /// A byte, so it holds only 0 to 255; its meaning is not defined in this class.
        /// </summary>
        public byte DirectionCode { get; set; }
        public decimal Amount { get; set; }
        public string CounterpartLineCode { get; set; }
        public bool IsResolved { get; set; }
        /// <summary>
        /// The chosen target and the suggested target are separate nullable Guids, so either can be
        /// absent while the other is set.
        /// </summary>
        public Guid? TargetTaxonomyLineID { get; set; }
        public Guid? SuggestionTargetTaxonomyLineID { get; set; }
        public string SuggestionLineCode { get; set; }
        public string SuggestionLineTitle { get; set; }
        public int SuggestionConfidence { get; set; }
        public string SuggestionReason { get; set; }
    }
}
