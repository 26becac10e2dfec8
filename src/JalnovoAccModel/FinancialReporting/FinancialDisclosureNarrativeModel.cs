/*
 * Holds the narrative text of one disclosure package note with a byte content status; UpdatedBy
 * and UpdatedAt are nullable and stay null until they are set.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureNarrativeModel
    {
        public Guid DisclosurePackageNoteID { get; set; }
        public string DisclosureCode { get; set; }
        public string TitleFa { get; set; }
        public string NarrativeText { get; set; }
        public byte ContentStatusCode { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
