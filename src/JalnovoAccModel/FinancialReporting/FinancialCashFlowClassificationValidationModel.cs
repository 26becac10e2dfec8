/*
 * Holds counts from checking a classification set, plus CanActivate; each value is set separately,
 * so nothing here makes ResolvedCount plus UnresolvedCount equal CandidateCount.
 */
namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialCashFlowClassificationValidationModel
    {
        public int CandidateCount { get; set; }
        public int ResolvedCount { get; set; }
        public int UnresolvedCount { get; set; }
        public int InvalidTargetCount { get; set; }
        public bool CanActivate { get; set; }
    }
}
