/*
 * Pairs one financial year with a mapping set id.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialMappingAssignmentModel
    {
        public int FinancialYear { get; set; }
        public Guid MappingSetID { get; set; }
    }
}
