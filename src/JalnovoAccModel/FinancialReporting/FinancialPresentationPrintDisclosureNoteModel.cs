/*
 * Holds one disclosure note ready to print; HasNarrative is stored beside NarrativeText, not
 * derived from it, so the two can disagree if only one is set.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPresentationPrintDisclosureNoteModel
    {
        public Guid DisclosurePackageNoteID { get; set; }
        public string DisclosureCode { get; set; }
        public int NoteNo { get; set; }
        public string TitleFa { get; set; }
        public string NarrativeText { get; set; }
        public bool HasNarrative { get; set; }
    }
}
