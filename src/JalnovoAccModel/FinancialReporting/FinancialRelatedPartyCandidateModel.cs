/*
 * Holds one sub-detail record with its code and name, an IsRelatedParty flag and the
 * RelationTitleFa text.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialRelatedPartyCandidateModel
    {
        public Guid GSubDetailID { get; set; }
        public string SubDetailCode { get; set; }
        public string SubDetailName { get; set; }
        public bool IsRelatedParty { get; set; }
        public string RelationTitleFa { get; set; }
    }
}
