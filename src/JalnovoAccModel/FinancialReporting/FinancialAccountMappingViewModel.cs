/*
 * Flattens one account for a mapping screen: its code, name and totals, flags for movement,
 * mapping, exclusion and conflict, the assigned taxonomy line, and a separate suggested line with
 * its confidence and reason.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialAccountMappingViewModel
    {
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public bool HasMovement { get; set; }
        public bool IsMapped { get; set; }
        public bool IsExcluded { get; set; }
        public bool HasConflict { get; set; }
        /// <summary>
        /// Nullable, so an account with no assigned line keeps null here; LineCode and LineTitleFa
        /// are separate strings that this class does not keep in step with it.
        /// </summary>
        public Guid? TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string LineTitleFa { get; set; }
        public string SuggestionLineCode { get; set; }
        public string SuggestionLineTitle { get; set; }
        public int SuggestionConfidence { get; set; }
        public string SuggestionReason { get; set; }
        public bool HasSuggestionConflict { get; set; }
    }
}
