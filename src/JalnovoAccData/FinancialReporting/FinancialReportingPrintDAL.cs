/*
 * Loads a saved presentation snapshot and its contents for printing. The snapshot row, with its
 * run period and profile title, comes from SnapshotSql. Statement lines and the equity matrix are
 * then fetched by the snapshot's run ids through the calculation and equity DALs. Notes and
 * schedules are read through NoteSql, which ties the snapshot to its disclosure package. The
 * per-note schedule methods are fixed-code calls of the generic schedule query.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    // A snapshot prints its run, comparative run and profile; its notes and schedules are those of the disclosure package
    // of the same run and profile.
    public static class FinancialReportingPrintDAL
    {
        /// <summary>
        /// Inner joins hide a snapshot whose run or profile row is missing. The trailing space lets
        /// callers append a WHERE clause directly.
        /// </summary>
        private const string SnapshotSql = @"SELECT n.*, p.TitleFa AS ProfileTitleFa, r.FinancialYear, r.PeriodStart, r.PeriodEnd
            FROM tblFinancialPresentationSnapshot n JOIN tblFinancialReportingRun r ON r.ReportingRunID = n.ReportingRunID
            JOIN tblFinancialPresentationProfile p ON p.PresentationProfileID = n.PresentationProfileID ";

        /// <summary>
        /// The fragment starts at FROM and ends after the WHERE with a space, so callers put a
        /// select list before it and "AND" or "ORDER BY" after it.
        /// </summary>
        private const string NoteSql = @"FROM tblFinancialDisclosureNote t JOIN tblFinancialDisclosurePackage k ON k.DisclosurePackageID = t.DisclosurePackageID
            JOIN tblFinancialPresentationSnapshot n ON n.ReportingRunID = k.ReportingRunID AND n.PresentationProfileID = k.PresentationProfileID
            WHERE n.PresentationSnapshotID = @presentationSnapshotID ";

        public static List<FinancialPresentationPrintSnapshotModel> SelectSnapshots(int financialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Newest snapshot first.
            return DbHelper.Select<FinancialPresentationPrintSnapshotModel>(SnapshotSql + "WHERE r.FinancialYear = @financialYear ORDER BY n.CreatedAt DESC",
                new { financialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static FinancialPresentationPrintSnapshotModel SelectSnapshot(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FinancialPresentationPrintSnapshotModel>(SnapshotSql + "WHERE n.PresentationSnapshotID = @presentationSnapshotID",
                new { presentationSnapshotID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialPresentationLineViewModel> SelectLines(Guid presentationSnapshotID, string statementCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An unknown snapshot gives an empty list instead of a call with no run ids.
            FinancialPresentationPrintSnapshotModel snapshot = SelectSnapshot(presentationSnapshotID, SqlCon, SqlTran, DatabaseName);
            if (snapshot == null)
                return new List<FinancialPresentationLineViewModel>();
            // Both the current run and the comparative run of the snapshot are passed.
            // ComparativeRunID can be null.
            return FinancialReportingCalculationDAL.SelectPresentationLines(snapshot.ReportingRunID, snapshot.ComparativeRunID, snapshot.PresentationProfileID, statementCode, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialEquityChangeRowModel> SelectEquityMatrix(Guid presentationSnapshotID, byte periodCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            FinancialPresentationPrintSnapshotModel snapshot = SelectSnapshot(presentationSnapshotID, SqlCon, SqlTran, DatabaseName);
            // periodCode 2 picks the comparative run; any other value picks the current run. Code
            // 2 on a snapshot without a comparative run, or an unknown snapshot, returns an empty
            // list.
            Guid? runID = snapshot == null ? null : periodCode == 2 ? snapshot.ComparativeRunID : snapshot.ReportingRunID;
            return runID.HasValue ? FinancialReportingEquityChangesDAL.SelectMatrix(runID.Value, SqlCon, SqlTran, DatabaseName) : new List<FinancialEquityChangeRowModel>();
        }

        public static List<FinancialPresentationPrintDisclosureNoteModel> SelectDisclosureNotes(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FinancialPresentationPrintDisclosureNoteModel>(
                "SELECT t.DisclosurePackageNoteID, t.DisclosureCode, t.NoteNo, t.TitleFa, t.NarrativeText, CASE WHEN COALESCE(t.NarrativeText, '') = '' THEN 0 ELSE 1 END AS HasNarrative "
                + NoteSql + "ORDER BY t.NoteNo", new { presentationSnapshotID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectDisclosureSchedule(Guid presentationSnapshotID, string disclosureCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Rows of every note in the package with this code are merged and ordered by
            // SortOrder.
            return DbHelper.Select<FinancialDisclosureScheduleRowModel>(
                "SELECT s.SortOrder, s.RowTitleFa, s.CurrentAmount, s.ComparativeAmount FROM tblFinancialDisclosureScheduleRow s WHERE s.DisclosurePackageNoteID IN "
                + "(SELECT t.DisclosurePackageNoteID " + NoteSql + "AND t.DisclosureCode = @disclosureCode) ORDER BY s.SortOrder",
                new { presentationSnapshotID, disclosureCode }, SqlCon, SqlTran, DatabaseName);
        }

        // The snapshot's statement lines that refer to the note.
        public static List<FinancialDisclosureScheduleRowModel> SelectDisclosureStatementLines(Guid presentationSnapshotID, string disclosureCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Passes an empty statement code, then keeps the lines whose DisclosureCode equals the
            // given code, ignoring case. Each kept line is reshaped into a schedule row.
            return SelectLines(presentationSnapshotID, "", SqlCon, SqlTran, DatabaseName)
                .Where(l => string.Equals(l.DisclosureCode, disclosureCode, StringComparison.OrdinalIgnoreCase))
                .Select(l => new FinancialDisclosureScheduleRowModel { SortOrder = l.SortOrder, RowTitleFa = l.TitleFa, CurrentAmount = l.CurrentAmount, ComparativeAmount = l.ComparativeAmount })
                .ToList();
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectInventorySchedule(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The fixed codes must match DisclosureCode values stored for the package notes; no
            // matching note gives an empty list.
            return SelectDisclosureSchedule(presentationSnapshotID, "NOTE.INVENTORY", SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectTaxSchedule(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectDisclosureSchedule(presentationSnapshotID, "NOTE.TAX", SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectBorrowingSchedule(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectDisclosureSchedule(presentationSnapshotID, "NOTE.BORROWINGS_MANUAL", SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectRelatedPartySchedule(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectDisclosureSchedule(presentationSnapshotID, "NOTE.RELATED_PARTIES", SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectPPESchedule(Guid presentationSnapshotID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectDisclosureSchedule(presentationSnapshotID, "NOTE.PPE", SqlCon, SqlTran, DatabaseName);
        }
    }
}
