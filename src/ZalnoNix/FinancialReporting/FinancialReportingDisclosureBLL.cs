/*
 * Wraps FinancialReportingDisclosureDAL for disclosure packages built from a reporting run,
 * checking or clamping arguments before each data-layer call. EnsurePackage returns a package; its
 * ID feeds GetNotes and GetCoverageAudit, and note IDs feed the readers for content, lines,
 * schedules, inventory, fixed assets, related parties, traces and tax statements. Readers answer
 * an empty ID with an empty list, an empty page model or null, and make no database call, while
 * writers throw. Paged readers clamp the period filter, page number and page size to fixed allowed
 * values, and trace readers cap the row count. Manual tax and borrowing rows are keyed by the
 * reporting run ID, not by the package.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel.FinancialReporting;
using JalnovoAccData.FinancialReporting;

namespace ZalnoNix.FinancialReporting
{
    /// <summary>
    /// The class keeps no fields; each method is a standalone pass-through, with null for the data
    /// layer's two trailing arguments before the database name.
    /// </summary>
    public sealed class FinancialReportingDisclosureBLL
    {
        /// <summary>
        /// Only reportingRunID and presentationProfileID are required; comparativeRunID may be
        /// null. Both failures throw ArgumentException with a Persian message and no parameter
        /// name. forceRebuild is passed on unchanged, so reuse or rebuild is left to the data
        /// layer.
        /// </summary>
        public FinancialDisclosurePackageModel EnsurePackage(
            Guid reportingRunID,
            Guid? comparativeRunID,
            Guid presentationProfileID,
            bool forceRebuild,
            string DatabaseName = "")
        {
            if (reportingRunID == Guid.Empty)
                throw new ArgumentException("Run سال جاری معتبر نیست.");

            if (presentationProfileID == Guid.Empty)
                throw new ArgumentException("قالب ارائه معتبر نیست.");

            return FinancialReportingDisclosureDAL.EnsurePackage(
                reportingRunID,
                comparativeRunID,
                presentationProfileID,
                forceRebuild,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialDisclosureNoteModel> GetNotes(Guid disclosurePackageID, string DatabaseName = "")
        {
            // An empty package ID returns an empty list without a database call.
            if (disclosurePackageID == Guid.Empty)
                return new List<FinancialDisclosureNoteModel>();

            return FinancialReportingDisclosureDAL.SelectNotes(disclosurePackageID, null, null, DatabaseName);
        }


        public FinancialDisclosureNarrativeModel GetNoteContent(Guid disclosurePackageNoteID, string DatabaseName = "")
        {
            // This reader returns null for an empty ID, while the list readers return empty lists,
            // so callers must check for null.
            if (disclosurePackageNoteID == Guid.Empty)
                return null;

            return FinancialReportingDisclosureDAL.SelectNoteContent(disclosurePackageNoteID, null, null, DatabaseName);
        }

        public FinancialDisclosureNarrativeModel SaveNoteContent(
            Guid disclosurePackageNoteID,
            string narrativeText,
            byte contentStatusCode,
            Guid? updatedBy,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                throw new ArgumentException("یادداشت انتخاب نشده است.");

            // The status is normalized to 0, 5 or 10, and any other value becomes 5. For example,
            // 7 is saved as 5.
            if (contentStatusCode != 0 && contentStatusCode != 5 && contentStatusCode != 10)
                contentStatusCode = 5;

            // This check runs after the normalization and overrides it: blank or whitespace-only
            // text is always saved with status 0, even if 10 was requested.
            if (string.IsNullOrWhiteSpace(narrativeText))
                contentStatusCode = 0;

            // The text is passed on as given, neither trimmed nor converted from null.
            return FinancialReportingDisclosureDAL.SaveNoteContent(
                disclosurePackageNoteID,
                narrativeText,
                contentStatusCode,
                updatedBy,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialDisclosureLineModel> GetNoteLines(Guid disclosurePackageNoteID, string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialDisclosureLineModel>();

            return FinancialReportingDisclosureDAL.SelectNoteLines(disclosurePackageNoteID, null, null, DatabaseName);
        }

        public List<FinancialDisclosureScheduleRowModel> GetNoteSchedule(Guid disclosurePackageNoteID, string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialDisclosureScheduleRowModel>();

            return FinancialReportingDisclosureDAL.SelectNoteSchedule(disclosurePackageNoteID, null, null, DatabaseName);
        }

        public List<FinancialInventorySummaryRowModel> GetInventorySummary(
            Guid disclosurePackageNoteID,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialInventorySummaryRowModel>();

            return FinancialReportingDisclosureDAL.SelectInventorySummary(
                disclosurePackageNoteID,
                null,
                null,
                DatabaseName);
        }

        public FinancialInventoryDetailPageModel GetInventoryDetailPage(
            Guid disclosurePackageNoteID,
            int? invKalaTypeID,
            byte periodFilterCode,
            int pageNumber,
            int pageSize,
            string DatabaseName = "")
        {
            // An empty note ID returns a new, empty page model without a database call.
            if (disclosurePackageNoteID == Guid.Empty)
                return new FinancialInventoryDetailPageModel();

            // The filter is a byte, so only values above 2 need clamping; 0, 1 and 2 pass, and
            // anything else becomes 0.
            if (periodFilterCode > 2)
                periodFilterCode = 0;

            // Page numbers start at 1; zero or a negative page becomes the first page.
            if (pageNumber < 1)
                pageNumber = 1;

            // The size must be exactly 200, 500 or 1000, and any other value becomes 500 rather
            // than the nearest allowed size. For example, 300 gives 500 and 5000 gives 500.
            if (pageSize != 200 && pageSize != 500 && pageSize != 1000)
                pageSize = 500;

            return FinancialReportingDisclosureDAL.SelectInventoryDetailPage(
                disclosurePackageNoteID,
                invKalaTypeID,
                periodFilterCode,
                pageNumber,
                pageSize,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialPpeSummaryRowModel> GetPpeSummary(
            Guid disclosurePackageNoteID,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialPpeSummaryRowModel>();

            return FinancialReportingDisclosureDAL.SelectPpeSummary(
                disclosurePackageNoteID,
                null,
                null,
                DatabaseName);
        }

        public FinancialPpeDetailPageModel GetPpeDetailPage(
            Guid disclosurePackageNoteID,
            Guid? gChattelsKindID,
            byte periodFilterCode,
            int pageNumber,
            int pageSize,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new FinancialPpeDetailPageModel();

            if (periodFilterCode > 2)
                periodFilterCode = 0;

            if (pageNumber < 1)
                pageNumber = 1;

            // Fixed-asset pages use a different allowed set: 100, 250 or 500, defaulting to 250.
            // For example, 200 becomes 250.
            if (pageSize != 100 && pageSize != 250 && pageSize != 500)
                pageSize = 250;

            return FinancialReportingDisclosureDAL.SelectPpeDetailPage(
                disclosurePackageNoteID,
                gChattelsKindID,
                periodFilterCode,
                pageNumber,
                pageSize,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialRelatedPartyCandidateModel> GetRelatedPartyCandidates(string searchText, string DatabaseName = "")
        {
            // searchText is not checked and goes to the data layer as given, including null or
            // empty.
            return FinancialReportingDisclosureDAL.SelectRelatedPartyCandidates(searchText, null, null, DatabaseName);
        }

        public void SaveRelatedParty(
            Guid gSubDetailID,
            string relationTitleFa,
            string partyTitleOverride,
            bool isActive,
            string DatabaseName = "")
        {
            // The selected ID must be set even when deactivating.
            if (gSubDetailID == Guid.Empty)
                throw new ArgumentException("تفصیلی انتخاب نشده است.");

            // A relation title is required only when saving as active; an inactive save may leave
            // it blank.
            if (isActive && string.IsNullOrWhiteSpace(relationTitleFa))
                throw new ArgumentException("عنوان رابطه برای شخص وابسته الزامی است.");

            // The data layer's fourth argument is always null from this method, so it is never
            // filled from here.
            FinancialReportingDisclosureDAL.SaveRelatedParty(
                gSubDetailID,
                relationTitleFa,
                partyTitleOverride,
                null,
                isActive,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialRelatedPartySummaryRowModel> GetRelatedPartySummary(
            Guid disclosurePackageNoteID,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialRelatedPartySummaryRowModel>();

            return FinancialReportingDisclosureDAL.SelectRelatedPartySummary(
                disclosurePackageNoteID,
                null,
                null,
                DatabaseName);
        }

        public FinancialRelatedPartyDetailPageModel GetRelatedPartyDetailPage(
            Guid disclosurePackageNoteID,
            Guid? relatedPartyID,
            byte periodFilterCode,
            int pageNumber,
            int pageSize,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new FinancialRelatedPartyDetailPageModel();

            if (periodFilterCode > 2)
                periodFilterCode = 0;

            if (pageNumber < 1)
                pageNumber = 1;

            // These pages use the same size rule as the fixed-asset pages: 100, 250 or 500,
            // otherwise 250.
            if (pageSize != 100 && pageSize != 250 && pageSize != 500)
                pageSize = 250;

            return FinancialReportingDisclosureDAL.SelectRelatedPartyDetailPage(
                disclosurePackageNoteID,
                relatedPartyID,
                periodFilterCode,
                pageNumber,
                pageSize,
                null,
                null,
                DatabaseName);
        }

        public FinancialDisclosureTracePageModel GetNoteTracePage(
            Guid disclosurePackageNoteID,
            Guid? gAccID,
            byte periodFilterCode,
            int pageNumber,
            int pageSize,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new FinancialDisclosureTracePageModel();

            if (periodFilterCode > 2)
                periodFilterCode = 0;

            if (pageNumber < 1)
                pageNumber = 1;

            // Trace pages allow larger sizes: 500, 1000 or 2000, otherwise 1000. For example, 1500
            // becomes 1000.
            if (pageSize != 500 && pageSize != 1000 && pageSize != 2000)
                pageSize = 1000;

            return FinancialReportingDisclosureDAL.SelectNoteTracePage(
                disclosurePackageNoteID,
                gAccID,
                periodFilterCode,
                pageNumber,
                pageSize,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialDisclosureTraceModel> GetNoteScheduleTrace(
            Guid disclosurePackageNoteID,
            Guid gAccID,
            int maxRows,
            string DatabaseName = "")
        {
            // Both IDs are needed; if either is empty, the result is an empty list.
            if (disclosurePackageNoteID == Guid.Empty || gAccID == Guid.Empty)
                return new List<FinancialDisclosureTraceModel>();

            // Any value outside 1..5000 becomes 5000, so zero or a negative means the maximum. For
            // example, 0 gives 5000, 8000 gives 5000, and 300 stays 300.
            if (maxRows <= 0 || maxRows > 5000)
                maxRows = 5000;

            return FinancialReportingDisclosureDAL.SelectNoteScheduleTrace(
                disclosurePackageNoteID,
                gAccID,
                maxRows,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialDisclosureTraceModel> GetNoteTrace(
            Guid disclosurePackageNoteID,
            int maxRows,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialDisclosureTraceModel>();

            // The cap matches GetNoteScheduleTrace: any value outside 1..5000 becomes 5000.
            if (maxRows <= 0 || maxRows > 5000)
                maxRows = 5000;

            return FinancialReportingDisclosureDAL.SelectNoteTrace(disclosurePackageNoteID, maxRows, null, null, DatabaseName);
        }

        public List<FinancialTaxStatementLineModel> GetTaxStatementLines(
            Guid disclosurePackageNoteID,
            string DatabaseName = "")
        {
            if (disclosurePackageNoteID == Guid.Empty)
                return new List<FinancialTaxStatementLineModel>();

            return FinancialReportingDisclosureDAL.SelectTaxStatementLines(
                disclosurePackageNoteID,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialTaxManualRowModel> GetTaxManualRows(
            Guid reportingRunID,
            string DatabaseName = "")
        {
            // Manual tax rows belong to a reporting run, so an empty run ID gives an empty list.
            if (reportingRunID == Guid.Empty)
                return new List<FinancialTaxManualRowModel>();

            return FinancialReportingDisclosureDAL.SelectTaxManualRows(
                reportingRunID,
                null,
                null,
                DatabaseName);
        }

        public FinancialTaxManualRowModel SaveTaxManualRow(
            FinancialTaxManualRowModel row,
            string DatabaseName = "")
        {
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            // Both checks throw ArgumentException without a parameter name; the title must contain
            // non-whitespace text.
            if (row.ReportingRunID == Guid.Empty)
                throw new ArgumentException("Run صورت مالی نامعتبر است.");

            if (string.IsNullOrWhiteSpace(row.RowTitleFa))
                throw new ArgumentException("عنوان ردیف مالیاتی الزامی است.");

            // The defaults change the caller's row object: a blank SectionCode becomes OTHER and a
            // SortOrder of zero or below becomes 10.
            if (string.IsNullOrWhiteSpace(row.SectionCode))
                row.SectionCode = "OTHER";

            if (row.SortOrder <= 0)
                row.SortOrder = 10;

            // IsActive is forced to true on every save, so this method can never store an inactive
            // row; DeleteTaxManualRow is the removal path.
            row.IsActive = true;
            return FinancialReportingDisclosureDAL.SaveTaxManualRow(row, null, null, DatabaseName);
        }

        public void DeleteTaxManualRow(
            Guid taxManualRowID,
            Guid reportingRunID,
            string DatabaseName = "")
        {
            // If either ID is empty, nothing happens; otherwise the run ID goes to the data layer
            // along with the row ID.
            if (taxManualRowID == Guid.Empty || reportingRunID == Guid.Empty)
                return;

            FinancialReportingDisclosureDAL.DeleteTaxManualRow(
                taxManualRowID,
                reportingRunID,
                null,
                null,
                DatabaseName);
        }

        public List<FinancialDisclosureCoverageAuditRowModel> GetCoverageAudit(
            Guid disclosurePackageID,
            string DatabaseName = "")
        {
            // An empty package ID returns an empty list without a database call.
            if (disclosurePackageID == Guid.Empty)
                return new List<FinancialDisclosureCoverageAuditRowModel>();

            return FinancialReportingDisclosureDAL.SelectCoverageAudit(disclosurePackageID, null, null, DatabaseName);
        }

        public List<FinancialBorrowingManualRowModel> GetBorrowingManualRows(
            Guid reportingRunID,
            string DatabaseName = "")
        {
            // Borrowing rows are also keyed by the reporting run, and an empty run ID returns an
            // empty list.
            if (reportingRunID == Guid.Empty)
                return new List<FinancialBorrowingManualRowModel>();

            return FinancialReportingDisclosureDAL.SelectBorrowingManualRows(
                reportingRunID,
                null,
                null,
                DatabaseName);
        }

        public FinancialBorrowingManualRowModel SaveBorrowingManualRow(
            FinancialBorrowingManualRowModel row,
            string DatabaseName = "")
        {
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            if (row.ReportingRunID == Guid.Empty)
                throw new ArgumentException("Run صورت مالی نامعتبر است.");

            // The lender name is the only required text here, while the tax row requires
            // RowTitleFa.
            if (string.IsNullOrWhiteSpace(row.LenderName))
                throw new ArgumentException("نام بانک / تأمین‌کننده الزامی است.");

            // As with tax rows, a SortOrder of zero or below becomes 10 on the caller's object,
            // and IsActive is forced to true.
            if (row.SortOrder <= 0)
                row.SortOrder = 10;

            row.IsActive = true;
            return FinancialReportingDisclosureDAL.SaveBorrowingManualRow(row, null, null, DatabaseName);
        }

        public void DeleteBorrowingManualRow(
            Guid borrowingRowID,
            Guid reportingRunID,
            string DatabaseName = "")
        {
            // If either ID is empty, nothing happens and no error is raised, just as in
            // DeleteTaxManualRow.
            if (borrowingRowID == Guid.Empty || reportingRunID == Guid.Empty)
                return;

            FinancialReportingDisclosureDAL.DeleteBorrowingManualRow(
                borrowingRowID,
                reportingRunID,
                null,
                null,
                DatabaseName);
        }
    }
}
