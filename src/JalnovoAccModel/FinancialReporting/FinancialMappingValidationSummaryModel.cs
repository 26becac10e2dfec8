/*
 * Holds counts from checking account mappings, a CanActivate flag and a Message; each count is set
 * on its own, so mapped plus excluded plus unmapped need not equal MovementAccounts unless whoever
 * fills it makes it so.
 */
namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialMappingValidationSummaryModel
    {
        public int TotalAccounts { get; set; }
        public int MovementAccounts { get; set; }
        public int MappedMovementAccounts { get; set; }
        public int ExcludedMovementAccounts { get; set; }
        public int UnmappedMovementAccounts { get; set; }
        public int ConflictAccounts { get; set; }
        public int ComplexRuleCount { get; set; }
        public bool CanActivate { get; set; }
        public string Message { get; set; }
    }
}
