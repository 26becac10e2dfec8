/*
 * Describes one numbered mapping set for a taxonomy version and financial year, with a byte
 * status, an IsLocked flag, and optional links to a presentation profile and, through
 * SourceMappingSetID, to another set.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialMappingSetModel
    {
        public Guid MappingSetID { get; set; }
        public Guid TaxonomyVersionID { get; set; }
        public int FinancialYear { get; set; }
        public int SetNo { get; set; }
        public byte StatusCode { get; set; }
        public bool IsLocked { get; set; }
        public Guid? PresentationProfileID { get; set; }
        public Guid? SourceMappingSetID { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
