/*
 * Describes one numbered note in a disclosure package, linked by DisclosurePackageID, with its
 * DisclosureCode, TitleFa and a byte content status.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureNoteModel
    {
        public Guid DisclosurePackageNoteID { get; set; }
        public Guid DisclosurePackageID { get; set; }
        public string DisclosureCode { get; set; }
        public int NoteNo { get; set; }
        public string TitleFa { get; set; }
        public byte ContentStatusCode { get; set; }
    }
}
