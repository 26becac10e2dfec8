/*
 * Business-layer entry points that check their arguments and forward each read to a static
 * data-access class, passing the caller's database name through unchanged. The equity-change
 * methods answer empty GUIDs with an empty list, while the print and taxonomy methods throw
 * ArgumentException and the mapping and run methods forward without checks. GetPackage holds most
 * of the logic. It loads a presentation snapshot, picks one branch from the statement code, fills
 * only that branch's rows, attaches a matching disclosure note where the branch looks one up, and
 * throws InvalidOperationException when the rows the branch needs are absent.
 */
using JalnovoAccModel.FinancialReporting;
using JalnovoAccData.FinancialReporting;

namespace ZalnoNix.FinancialReporting
{
    #region EquityChanges

    /// <summary>
    /// Read-only access to a reporting run's equity-change matrix and to the trace rows behind a
    /// single matrix row.
    /// </summary>
    [System.ComponentModel.DataObject]
    public class FinancialReportingEquityChangesBLL
    {
        /// <summary>
        /// An empty run ID short-circuits to a fresh empty list, so no data call is made and
        /// callers never receive null from this guard.
        /// </summary>
        public System.Collections.Generic.List<FinancialEquityChangeRowModel> GetMatrix(
            System.Guid reportingRunID,
            string DatabaseName = "")
        {
            if (reportingRunID == System.Guid.Empty)
                return new System.Collections.Generic.List<FinancialEquityChangeRowModel>();

            return FinancialReportingEquityChangesDAL.SelectMatrix(reportingRunID, null, null, DatabaseName);
        }

        /// <summary>
        /// Both IDs must be non-empty, otherwise an empty list comes back without a data call, as
        /// in GetMatrix.
        /// </summary>
        public System.Collections.Generic.List<FinancialEquityChangeTraceModel> GetTrace(
            System.Guid reportingRunID,
            System.Guid rowTaxonomyLineID,
            string DatabaseName = "")
        {
            if (reportingRunID == System.Guid.Empty || rowTaxonomyLineID == System.Guid.Empty)
                return new System.Collections.Generic.List<FinancialEquityChangeTraceModel>();

            return FinancialReportingEquityChangesDAL.SelectTrace(
                reportingRunID,
                rowTaxonomyLineID,
                null,
                null,
                DatabaseName);
        }
    }

    #endregion

    #region Print

    /// <summary>
    /// Builds print data from a frozen presentation snapshot. GetSnapshots and
    /// GetPrintableDisclosureNotes feed selection lists, and GetPackage assembles the rows for one
    /// chosen statement or note.
    /// </summary>
    public sealed class FinancialReportingPrintBLL
    {
        /// <summary>
        /// Zero and negative years are rejected with ArgumentException before any data call.
        /// </summary>
        public System.Collections.Generic.List<FinancialPresentationPrintSnapshotModel> GetSnapshots(
            int financialYear,
            string DatabaseName = "")
        {
            if (financialYear <= 0)
                throw new System.ArgumentException("سال مالی نامعتبر است.");

            return FinancialReportingPrintDAL.SelectSnapshots(financialYear, null, null, DatabaseName);
        }

        /// <summary>
        /// Unlike the equity methods, an empty snapshot ID throws here instead of returning an
        /// empty list.
        /// </summary>
        public System.Collections.Generic.List<FinancialPresentationPrintDisclosureNoteModel> GetPrintableDisclosureNotes(
            System.Guid presentationSnapshotID,
            string DatabaseName = "")
        {
            if (presentationSnapshotID == System.Guid.Empty)
                throw new System.ArgumentException("Snapshot انتخاب نشده است.");

            return FinancialReportingPrintDAL.SelectDisclosureNotes(presentationSnapshotID, null, null, DatabaseName);
        }

        /// <summary>
        /// statementCode selects the branch. A case-insensitive "DISC:" prefix means a disclosure
        /// note. The exact strings INVENTORY, TAX, BORROWINGS, RELATED, PPE and SOCE select
        /// dedicated schedules, and any other value is read as a statement code for plain lines.
        /// Exactly one row group is filled per call.
        /// </summary>
        public FinancialPresentationPrintPackageModel GetPackage(
            System.Guid presentationSnapshotID,
            string statementCode,
            string DatabaseName = "")
        {
            if (presentationSnapshotID == System.Guid.Empty)
                throw new System.ArgumentException("Snapshot انتخاب نشده است.");

            if (string.IsNullOrWhiteSpace(statementCode))
                throw new System.ArgumentException("صورت مالی انتخاب نشده است.");

            var snapshot = FinancialReportingPrintDAL.SelectSnapshot(
                presentationSnapshotID,
                null,
                null,
                DatabaseName);

            // The snapshot is loaded before any branch so a missing snapshot fails early, and the
            // SOCE branch needs its ComparativeRunID.
            if (snapshot == null)
                throw new System.InvalidOperationException("Snapshot ارائه پیدا نشد یا حذف شده است.");

            var package = new FinancialPresentationPrintPackageModel();
            package.Snapshot = snapshot;

            // Only this prefix test ignores case. The later branch tests use ==, which is ordinal
            // and case-sensitive, so "tax" is not treated as TAX and ends up in the generic
            // SelectLines branch.
            if (statementCode.StartsWith("DISC:", System.StringComparison.OrdinalIgnoreCase))
            {
                // Drops the five-character prefix. For example, "disc:NOTE.TAX" yields "NOTE.TAX",
                // which is then matched against note codes ignoring case.
                string disclosureCode = statementCode.Substring(5);

                var notes = FinancialReportingPrintDAL.SelectDisclosureNotes(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                // A linear scan where the first note whose code matches wins. Any later duplicates
                // are ignored.
                for (int i = 0; i < notes.Count; i++)
                {
                    if (string.Equals(notes[i].DisclosureCode, disclosureCode, System.StringComparison.OrdinalIgnoreCase))
                    {
                        package.DisclosureNote = notes[i];
                        break;
                    }
                }

                // In this branch the note is mandatory, unlike the schedule branches below where
                // it stays optional.
                if (package.DisclosureNote == null)
                    throw new System.InvalidOperationException("یادداشت انتخاب\u200Cشده در Snapshot موجود نیست یا جدول تفصیلی فریز نشده است.");

                package.DisclosureScheduleRows = FinancialReportingPrintDAL.SelectDisclosureSchedule(
                    presentationSnapshotID,
                    disclosureCode,
                    null,
                    null,
                    DatabaseName);

                // When the frozen detailed schedule is empty, the rows are refilled from statement
                // lines linked to the same disclosure code, so DisclosureScheduleRows can hold
                // either source.
                if (package.DisclosureScheduleRows.Count == 0)
                {
                    package.DisclosureScheduleRows = FinancialReportingPrintDAL.SelectDisclosureStatementLines(
                        presentationSnapshotID,
                        disclosureCode,
                        null,
                        null,
                        DatabaseName);
                }

                // The note fails only when all three are missing: no schedule rows, no linked
                // statement lines, and no narrative. A narrative-only note prints with an empty
                // row list.
                if (package.DisclosureScheduleRows.Count == 0 && !package.DisclosureNote.HasNarrative)
                    throw new System.InvalidOperationException("برای یادداشت انتخاب\u200Cشده در Snapshot نه متن توضیحی، نه جدول تفصیلی و نه ردیف مرتبط صورت مالی وجود دارد.");
            }
            else if (statementCode == "INVENTORY")
            {
                package.InventoryRows = FinancialReportingPrintDAL.SelectInventorySchedule(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                // The inventory note is attached only if found. DisclosureNote may stay null and
                // no error is raised for that.
                var notes = FinancialReportingPrintDAL.SelectDisclosureNotes(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                for (int i = 0; i < notes.Count; i++)
                {
                    if (string.Equals(notes[i].DisclosureCode, "NOTE.INVENTORY", System.StringComparison.OrdinalIgnoreCase))
                    {
                        package.DisclosureNote = notes[i];
                        break;
                    }
                }

                // Only the schedule rows are required, so a snapshot with a NOTE.INVENTORY note
                // but no inventory rows still fails.
                if (package.InventoryRows.Count == 0)
                    throw new System.InvalidOperationException("تصویر Snapshot یادداشت موجودی کالا موجود نیست. یک Snapshot جدید صادر کنید.");
            }
            else if (statementCode == "TAX")
            {
                package.TaxRows = FinancialReportingPrintDAL.SelectTaxSchedule(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                // Same optional note lookup as the inventory branch, keyed on NOTE.TAX.
                var notes = FinancialReportingPrintDAL.SelectDisclosureNotes(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                for (int i = 0; i < notes.Count; i++)
                {
                    if (string.Equals(notes[i].DisclosureCode, "NOTE.TAX", System.StringComparison.OrdinalIgnoreCase))
                    {
                        package.DisclosureNote = notes[i];
                        break;
                    }
                }

                // An empty tax schedule is fatal even when the NOTE.TAX note exists.
                if (package.TaxRows.Count == 0)
                    throw new System.InvalidOperationException("در Snapshot انتخاب\u200Cشده ساختار مالیات بر درآمد وجود ندارد. ابتدا اطلاعات مالیاتی را تکمیل و Snapshot جدید صادر کنید.");
            }
            else if (statementCode == "BORROWINGS")
            {
                package.BorrowingRows = FinancialReportingPrintDAL.SelectBorrowingSchedule(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                // The notes list is fetched again in each branch. Nothing is shared between
                // branches because only one runs per call.
                var notes = FinancialReportingPrintDAL.SelectDisclosureNotes(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                for (int i = 0; i < notes.Count; i++)
                {
                    // The note code here is NOTE.BORROWINGS_MANUAL rather than a name that mirrors
                    // the statement code, so renaming either side silently leaves DisclosureNote
                    // null.
                    if (string.Equals(notes[i].DisclosureCode, "NOTE.BORROWINGS_MANUAL", System.StringComparison.OrdinalIgnoreCase))
                    {
                        package.DisclosureNote = notes[i];
                        break;
                    }
                }

                // An empty borrowing schedule is fatal. A missing note is not.
                if (package.BorrowingRows.Count == 0)
                    throw new System.InvalidOperationException("در Snapshot انتخاب\u200Cشده جدول تسهیلات مالی وجود ندارد. ابتدا اطلاعات تسهیلات را ثبت و سپس Snapshot جدید صادر کنید.");
            }
            else if (statementCode == "RELATED")
            {
                package.RelatedPartyRows = FinancialReportingPrintDAL.SelectRelatedPartySchedule(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                // Optional note lookup keyed on NOTE.RELATED_PARTIES.
                var notes = FinancialReportingPrintDAL.SelectDisclosureNotes(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                for (int i = 0; i < notes.Count; i++)
                {
                    if (string.Equals(notes[i].DisclosureCode, "NOTE.RELATED_PARTIES", System.StringComparison.OrdinalIgnoreCase))
                    {
                        package.DisclosureNote = notes[i];
                        break;
                    }
                }

                // An empty related-party schedule is fatal regardless of the note lookup.
                if (package.RelatedPartyRows.Count == 0)
                    throw new System.InvalidOperationException("تصویر Snapshot یادداشت اشخاص وابسته موجود نیست. پس از نصب FR-06.7 یک Snapshot جدید صادر کنید.");
            }
            else if (statementCode == "PPE")
            {
                package.PPERows = FinancialReportingPrintDAL.SelectPPESchedule(
                    presentationSnapshotID,
                    null,
                    null,
                    DatabaseName);

                // The PPE branch attaches no disclosure note at all, so DisclosureNote is always
                // null for PPE packages.
                if (package.PPERows.Count == 0)
                    throw new System.InvalidOperationException("تصویر Snapshot یادداشت دارایی ثابت موجود نیست. پس از نصب FR-06.4 یک Snapshot جدید صادر کنید.");
            }
            else if (statementCode == "SOCE")
            {
                // چاپ ماتریس حقوق مالکانه.
                package.CurrentEquityRows = FinancialReportingPrintDAL.SelectEquityMatrix(
                    presentationSnapshotID,
                    1,
                    null,
                    null,
                    DatabaseName);

                // The call passing 1 fills the current rows and the call passing 2 fills the
                // comparative rows. The second call runs only when the snapshot has a
                // ComparativeRunID, otherwise ComparativeEquityRows keeps whatever the model
                // initialises it to.
                if (snapshot.ComparativeRunID.HasValue)
                {
                    package.ComparativeEquityRows = FinancialReportingPrintDAL.SelectEquityMatrix(
                        presentationSnapshotID,
                        2,
                        null,
                        null,
                        DatabaseName);
                }

                // Only the current matrix is required. An empty comparative matrix does not raise
                // an error.
                if (package.CurrentEquityRows.Count == 0)
                    throw new System.InvalidOperationException("ماتریس Snapshot حقوق مالکانه موجود نیست. RunOnce فاز FR-05.1 را اجرا کنید.");
            }
            else
            {
                package.Lines = FinancialReportingPrintDAL.SelectLines(
                    presentationSnapshotID,
                    statementCode,
                    null,
                    null,
                    DatabaseName);

                // The fallback branch fails on zero lines, so an unknown statement code surfaces
                // here as "no rows" rather than as an argument error.
                if (package.Lines.Count == 0)
                    throw new System.InvalidOperationException("برای صورت انتخاب\u200Cشده در Snapshot ردیفی وجود ندارد.");
            }

            // Exactly one row group, plus possibly DisclosureNote and ComparativeEquityRows, is
            // set on the returned package. Callers must read the group that matches the code they
            // passed.
            return package;
        }
    }

    #endregion

    #region Foundation

    /// <summary>
    /// Read-only gateway to taxonomy, account mapping, reporting runs and validation data, with
    /// every call delegated to a static data-access class.
    /// </summary>
    [System.ComponentModel.DataObject]
    public class FinancialReportingFoundationBLL
    {

        #region Taxonomy

        /// <summary>
        /// Takes no arguments and has no checks; it is a direct pass-through.
        /// </summary>
        public FinancialFoundationStatusModel GetFoundationStatus(string DatabaseName = "")
        {
            return FinancialReportingTaxonomyDAL.GetFoundationStatus(null, null, DatabaseName);
        }

        public FinancialTaxonomyVersionModel GetActiveTaxonomyVersion(int financialYear, string DatabaseName = "")
        {
            // Unlike the mapping and run methods in this class, a non-positive year throws
            // ArgumentOutOfRangeException instead of being forwarded.
            if (financialYear <= 0) throw new System.ArgumentOutOfRangeException(nameof(financialYear));
            return FinancialReportingTaxonomyDAL.SelectActiveVersion(financialYear, null, null, DatabaseName);
        }

        /// <summary>
        /// statementCode defaults to "" and is passed unchanged. Only the version ID is checked
        /// here.
        /// </summary>
        public System.Collections.Generic.List<FinancialTaxonomyLineModel> GetTaxonomyLines(
            System.Guid taxonomyVersionID,
            string statementCode = "",
            string DatabaseName = "")
        {
            if (taxonomyVersionID == System.Guid.Empty)
                throw new System.ArgumentException("taxonomyVersionID is required.", nameof(taxonomyVersionID));

            return FinancialReportingTaxonomyDAL.SelectLines(
                taxonomyVersionID,
                statementCode,
                true,
                null,
                null,
                DatabaseName);
        }

        /// <summary>
        /// The tree form requires a statement code. IsNullOrEmpty lets a whitespace-only code
        /// through to the data call.
        /// </summary>
        public System.Collections.Generic.List<FinancialTaxonomyLineModel> GetTaxonomyTree(
            System.Guid taxonomyVersionID,
            string statementCode,
            string DatabaseName = "")
        {
            if (taxonomyVersionID == System.Guid.Empty)
                throw new System.ArgumentException("taxonomyVersionID is required.", nameof(taxonomyVersionID));

            if (string.IsNullOrEmpty(statementCode))
                throw new System.ArgumentException("statementCode is required.", nameof(statementCode));

            return FinancialReportingTaxonomyDAL.SelectLineTree(
                taxonomyVersionID,
                statementCode,
                null,
                null,
                DatabaseName);
        }

        /// <summary>
        /// An empty version ID throws before the data call.
        /// </summary>
        public System.Collections.Generic.List<FinancialPresentationProfileModel> GetPresentationProfiles(
            System.Guid taxonomyVersionID,
            string DatabaseName = "")
        {
            if (taxonomyVersionID == System.Guid.Empty)
                throw new System.ArgumentException("taxonomyVersionID is required.", nameof(taxonomyVersionID));

            return FinancialReportingTaxonomyDAL.SelectPresentationProfiles(
                taxonomyVersionID,
                true,
                null,
                null,
                DatabaseName);
        }

        #endregion

        #region Mapping

        /// <summary>
        /// No argument checks in the mapping region except GetAccountTreeWithMovement. Zero years
        /// and empty GUIDs are forwarded as given.
        /// </summary>
        public FinancialMappingAssignmentModel GetMappingAssignment(int financialYear, string DatabaseName = "")
        {
            return FinancialReportingMappingDAL.SelectAssignment(financialYear, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<FinancialMappingSetModel> GetMappingSets(
            System.Guid taxonomyVersionID,
            string DatabaseName = "")
        {
            return FinancialReportingMappingDAL.SelectMappingSets(taxonomyVersionID, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<FinancialMappingRuleModel> GetMappingRules(
            System.Guid mappingSetID,
            string DatabaseName = "")
        {
            return FinancialReportingMappingDAL.SelectRules(mappingSetID, null, null, DatabaseName);
        }

        /// <summary>
        /// Dates arrive as strings and are validated only for presence and order.
        /// </summary>
        public System.Collections.Generic.List<FinancialAccountTreeItemModel> GetAccountTreeWithMovement(
            int financialYear,
            string fromDate,
            string toDate,
            string DatabaseName = "")
        {
            if (financialYear <= 0) throw new System.ArgumentOutOfRangeException(nameof(financialYear));
            if (string.IsNullOrEmpty(fromDate)) throw new System.ArgumentException("fromDate is required.", nameof(fromDate));
            if (string.IsNullOrEmpty(toDate)) throw new System.ArgumentException("toDate is required.", nameof(toDate));
            // CompareOrdinal orders dates correctly only when both share one zero-padded layout.
            // For example, "1402/01/05" sorts before "1402/12/01", but "1402/1/5" sorts after
            // "1402/12/01". Equal dates pass.
            if (string.CompareOrdinal(toDate, fromDate) < 0)
                throw new System.ArgumentException("toDate must be greater than or equal to fromDate.");

            return FinancialReportingMappingDAL.SelectAccountTreeWithMovement(
                financialYear,
                fromDate,
                toDate,
                null,
                null,
                DatabaseName);
        }

        #endregion

        #region Run / Validation

        /// <summary>
        /// The run and validation methods forward their arguments without checks, including zero
        /// years and empty GUIDs.
        /// </summary>
        public System.Collections.Generic.List<FinancialReportingRunModel> GetRuns(int financialYear, string DatabaseName = "")
        {
            return FinancialReportingRunDAL.SelectRuns(financialYear, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<FinancialReportingRunLineModel> GetRunLines(
            System.Guid reportingRunID,
            string statementCode = "",
            string DatabaseName = "")
        {
            // statementCode defaults to "" and is passed unchanged.
            return FinancialReportingRunDAL.SelectRunLines(reportingRunID, statementCode, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<FinancialValidationRuleModel> GetValidationRules(
            System.Guid taxonomyVersionID,
            string DatabaseName = "")
        {
            return FinancialReportingRunDAL.SelectValidationRules(taxonomyVersionID, null, null, DatabaseName);
        }

        public System.Collections.Generic.List<FinancialValidationResultModel> GetValidationResults(
            System.Guid reportingRunID,
            string DatabaseName = "")
        {
            return FinancialReportingRunDAL.SelectValidationResults(reportingRunID, null, null, DatabaseName);
        }

        #endregion

    }

    #endregion
}
