/*
 * Bundles what one printed presentation needs: the snapshot header, its lines, one disclosure
 * note, schedule row lists for several note kinds, and equity change rows for the current and
 * comparative periods.
 */
using System.Collections.Generic;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialPresentationPrintPackageModel
    {
        public FinancialPresentationPrintSnapshotModel Snapshot { get; set; }
        /// <summary>
        /// None of these lists is initialised, unlike Rows in the trace page, so each stays null
        /// until it is assigned and readers must check before looping.
        /// </summary>
        public List<FinancialPresentationLineViewModel> Lines { get; set; }
        public FinancialPresentationPrintDisclosureNoteModel DisclosureNote { get; set; }
        public List<FinancialDisclosureScheduleRowModel> DisclosureScheduleRows { get; set; }
        public List<FinancialDisclosureScheduleRowModel> InventoryRows { get; set; }
        public List<FinancialDisclosureScheduleRowModel> TaxRows { get; set; }
        public List<FinancialDisclosureScheduleRowModel> BorrowingRows { get; set; }
        public List<FinancialDisclosureScheduleRowModel> RelatedPartyRows { get; set; }
        public List<FinancialDisclosureScheduleRowModel> PPERows { get; set; }
        public List<FinancialEquityChangeRowModel> CurrentEquityRows { get; set; }
        public List<FinancialEquityChangeRowModel> ComparativeEquityRows { get; set; }
    }
}
