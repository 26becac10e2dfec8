/*
 * Holds counts of taxonomy versions, lines, profiles, rules, mapping sets and runs, plus an
 * IsReady flag that is stored beside them and not derived from them.
 */
namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialFoundationStatusModel
    {
        public int TaxonomyVersionCount { get; set; }
        public int TaxonomyLineCount { get; set; }
        public int PresentationProfileCount { get; set; }
        public int ValidationRuleCount { get; set; }
        public int MappingSetCount { get; set; }
        public int ReportingRunCount { get; set; }
        public bool IsReady { get; set; }
    }
}
