/*
 * Builds and serves the disclosure notes for a reporting run and presentation profile.
 * EnsurePackage creates or rebuilds the package in one transaction, carrying each note's narrative
 * over by disclosure code and freezing a schedule for every template through BuildSchedule. Read
 * methods start from a note ID and reach the package's current and comparative runs through the
 * shared NoteJoin. From there they read stored run lines, re-aggregate run source rows through
 * SelectSources, or read related-party voucher rows through PartyRows. Manual tax and borrowing
 * rows and related-party settings are edited separately, and reach a frozen schedule only when the
 * package is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    // The disclosure package of a run and profile holds a note per template; each note's schedule is frozen when the package
    // is built: manual rows for tax and borrowings, related-party balances, else the note's statement lines per account.
    // Inventory kinds are the inventory accounts (by AccID) and PPE kinds the PPE accounts (by GAccID).
    public static class FinancialReportingDisclosureDAL
    {
        private class NoteContext
        {
            public Guid DisclosurePackageNoteID { get; set; }
            public string DisclosureCode { get; set; }
            public Guid ReportingRunID { get; set; }
            public Guid? ComparativeRunID { get; set; }
        }

        /// <summary>
        /// Per-account totals of a note's source rows. Debit, Credit and CurrentAmount come from
        /// the current run only, and ComparativeAmount from the comparative run.
        /// </summary>
        private class AccountRow
        {
            public Guid GAccID { get; set; }
            public string AccName { get; set; }
            public decimal Debit { get; set; }
            public decimal Credit { get; set; }
            public decimal CurrentAmount { get; set; }
            public decimal? ComparativeAmount { get; set; }
        }

        /// <summary>
        /// Aliases t for the note and k for its package, so appended joins can reach
        /// k.ReportingRunID and k.ComparativeRunID. The trailing space lets further SQL be
        /// concatenated directly.
        /// </summary>
        private const string NoteJoin = @"FROM tblFinancialDisclosureNote t JOIN tblFinancialDisclosurePackage k ON k.DisclosurePackageID = t.DisclosurePackageID ";

        // Voucher rows of the related parties, from the start of each run's year to its end (current and comparative run).
        private const string PartyRows = NoteJoin + @"JOIN tblFinancialReportingRun u ON u.ReportingRunID = k.ReportingRunID OR u.ReportingRunID = k.ComparativeRunID
            JOIN tblSanad s ON s.FinancialYear = u.FinancialYear AND s.SanadDate <= u.PeriodEnd AND s.IsDeleted = 0
            JOIN tblSanadrad r ON r.GSanadID = s.GSanadID JOIN tblFinancialRelatedParty p ON p.GSubDetailID = r.GSubDetailID AND p.IsActive = 1 ";

        /// <summary>
        /// Keeps one package per run and profile. The package is reused only when no rebuild is
        /// forced and its comparative run equals the one given, two nulls counting as equal.
        /// Otherwise everything is rebuilt with a new package ID and new note IDs, so IDs held from
        /// the old package stop matching.
        /// </summary>
        public static FinancialDisclosurePackageModel EnsurePackage(Guid reportingRunID, Guid? comparativeRunID, Guid presentationProfileID, bool forceRebuild, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                FinancialDisclosurePackageModel package = DbHelper.SelectOne<FinancialDisclosurePackageModel>(
                    "SELECT * FROM tblFinancialDisclosurePackage WHERE ReportingRunID = @reportingRunID AND PresentationProfileID = @presentationProfileID",
                    new { reportingRunID, presentationProfileID }, con, tran, DatabaseName);
                // Worked: a package stored with a comparative run, asked for with a null
                // comparative run, is rebuilt even without forceRebuild.
                if (package != null && !forceRebuild && package.ComparativeRunID == comparativeRunID)
                    return package;
                List<FinancialDisclosureNarrativeModel> narratives = new List<FinancialDisclosureNarrativeModel>();
                if (package != null)
                {
                    // Old notes are read before deletion so their narrative text, content status
                    // and updater survive the rebuild.
                    narratives = DbHelper.Select<FinancialDisclosureNarrativeModel>("SELECT * FROM tblFinancialDisclosureNote WHERE DisclosurePackageID = @DisclosurePackageID", package, con, tran, DatabaseName);
                    // Deletes schedule rows first, then notes, then the package: children before
                    // parents.
                    DbHelper.Execute("DELETE FROM tblFinancialDisclosureScheduleRow WHERE DisclosurePackageNoteID IN (SELECT DisclosurePackageNoteID FROM tblFinancialDisclosureNote WHERE DisclosurePackageID = @DisclosurePackageID)",
                        package, con, tran, DatabaseName);
                    DbHelper.Execute("DELETE FROM tblFinancialDisclosureNote WHERE DisclosurePackageID = @DisclosurePackageID", package, con, tran, DatabaseName);
                    DbHelper.Execute("DELETE FROM tblFinancialDisclosurePackage WHERE DisclosurePackageID = @DisclosurePackageID", package, con, tran, DatabaseName);
                }
                package = new FinancialDisclosurePackageModel
                {
                    DisclosurePackageID = Guid.NewGuid(),
                    ReportingRunID = reportingRunID,
                    ComparativeRunID = comparativeRunID,
                    PresentationProfileID = presentationProfileID,
                    CreatedAt = DateTime.Now
                };
                DbHelper.Execute(@"INSERT INTO tblFinancialDisclosurePackage (DisclosurePackageID, ReportingRunID, ComparativeRunID, PresentationProfileID, CreatedAt)
                    VALUES (@DisclosurePackageID, @ReportingRunID, @ComparativeRunID, @PresentationProfileID, @CreatedAt)", package, con, tran, DatabaseName);
                // Every template gets a note, in NoteNo order, and the note's number and title
                // always come from the template.
                foreach (FinancialDisclosureNoteModel template in DbHelper.Select<FinancialDisclosureNoteModel>("SELECT * FROM tblFinancialDisclosureTemplate ORDER BY NoteNo", null, con, tran, DatabaseName))
                {
                    // A note with no earlier narrative starts from an empty model, so its text,
                    // status and updater keep the model's defaults.
                    FinancialDisclosureNarrativeModel note = narratives.FirstOrDefault(n => n.DisclosureCode == template.DisclosureCode) ?? new FinancialDisclosureNarrativeModel();
                    note.DisclosurePackageNoteID = Guid.NewGuid();
                    DbHelper.Execute(@"INSERT INTO tblFinancialDisclosureNote (DisclosurePackageNoteID, DisclosurePackageID, DisclosureCode, NoteNo, TitleFa, NarrativeText, ContentStatusCode, UpdatedBy, UpdatedAt)
                        VALUES (@DisclosurePackageNoteID, @DisclosurePackageID, @DisclosureCode, @NoteNo, @TitleFa, @NarrativeText, @ContentStatusCode, @UpdatedBy, @UpdatedAt)",
                        new { note.DisclosurePackageNoteID, package.DisclosurePackageID, template.DisclosureCode, template.NoteNo, template.TitleFa, note.NarrativeText, note.ContentStatusCode, note.UpdatedBy, note.UpdatedAt },
                        con, tran, DatabaseName);
                    // The schedule is built only after the note row exists, because the schedule
                    // queries start from the note ID and join through its package.
                    foreach (FinancialDisclosureScheduleRowModel row in BuildSchedule(note.DisclosurePackageNoteID, template.DisclosureCode, reportingRunID, con, tran, DatabaseName))
                        DbHelper.Execute(@"INSERT INTO tblFinancialDisclosureScheduleRow (DisclosurePackageNoteID, SortOrder, RowTitleFa, CurrentAmount, ComparativeAmount, GAccID)
                            VALUES (@DisclosurePackageNoteID, @SortOrder, @RowTitleFa, @CurrentAmount, @ComparativeAmount, @GAccID)",
                            new { note.DisclosurePackageNoteID, row.SortOrder, row.RowTitleFa, row.CurrentAmount, row.ComparativeAmount, row.GAccID }, con, tran, DatabaseName);
                }
                return package;
            });
        }

        /// <summary>
        /// Worked: NOTE.TAX gives the profit row and then the manual tax rows, with no comparative.
        /// NOTE.BORROWINGS_MANUAL copies the manual rows with their own comparative amounts.
        /// NOTE.RELATED_PARTIES numbers the parties 1, 2, 3 in title order. Any other code gives
        /// one row per account, numbered in AccCode order and keeping its GAccID for the account
        /// trace.
        /// </summary>
        private static List<FinancialDisclosureScheduleRowModel> BuildSchedule(Guid noteID, string disclosureCode, Guid reportingRunID, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            if (disclosureCode == "NOTE.TAX")
                return SelectTaxStatementLines(noteID, SqlCon, SqlTran, DatabaseName)
                    .Select(l => new FinancialDisclosureScheduleRowModel { SortOrder = l.SortOrder, RowTitleFa = l.RowTitleFa, CurrentAmount = l.Amount }).ToList();
            if (disclosureCode == "NOTE.BORROWINGS_MANUAL")
                return SelectBorrowingManualRows(reportingRunID, SqlCon, SqlTran, DatabaseName)
                    .Select(r => new FinancialDisclosureScheduleRowModel { SortOrder = r.SortOrder, RowTitleFa = r.LenderName, CurrentAmount = r.CurrentAmount, ComparativeAmount = r.ComparativeAmount }).ToList();
            if (disclosureCode == "NOTE.RELATED_PARTIES")
                return SelectRelatedPartySummary(noteID, SqlCon, SqlTran, DatabaseName)
                    .Select((r, i) => new FinancialDisclosureScheduleRowModel { SortOrder = i + 1, RowTitleFa = r.PartyTitle, CurrentAmount = r.CurrentAmount, ComparativeAmount = r.ComparativeAmount }).ToList();
            return SelectAccountRows(noteID, SqlCon, SqlTran, DatabaseName)
                .Select((r, i) => new FinancialDisclosureScheduleRowModel { SortOrder = i + 1, RowTitleFa = r.AccName, CurrentAmount = r.CurrentAmount, ComparativeAmount = r.ComparativeAmount, GAccID = r.GAccID }).ToList();
        }

        public static List<FinancialDisclosureNoteModel> SelectNotes(Guid disclosurePackageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FinancialDisclosureNoteModel>("SELECT * FROM tblFinancialDisclosureNote WHERE DisclosurePackageID = @disclosurePackageID ORDER BY NoteNo",
                new { disclosurePackageID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FinancialDisclosureNarrativeModel SelectNoteContent(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FinancialDisclosureNarrativeModel>("SELECT * FROM tblFinancialDisclosureNote WHERE DisclosurePackageNoteID = @noteID",
                new { noteID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// UpdatedAt is the local time of this call. The row is read back after the update, so the
        /// caller sees the stored values.
        /// </summary>
        public static FinancialDisclosureNarrativeModel SaveNoteContent(Guid noteID, string narrativeText, byte contentStatusCode, Guid? updatedBy, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute(@"UPDATE tblFinancialDisclosureNote SET NarrativeText = @narrativeText, ContentStatusCode = @contentStatusCode, UpdatedBy = @updatedBy, UpdatedAt = @updatedAt
                WHERE DisclosurePackageNoteID = @noteID", new { noteID, narrativeText, contentStatusCode, updatedBy, updatedAt = DateTime.Now }, SqlCon, SqlTran, DatabaseName);
            return SelectNoteContent(noteID, SqlCon, SqlTran, DatabaseName);
        }

        // The run's statement lines that refer to the note, with the comparative run's amount of the same line code.
        public static List<FinancialDisclosureLineModel> SelectNoteLines(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Lines are tied to the note through their DisclosureCode. ComparativeAmount is looked
            // up by LineCode in the comparative run, and is NULL when there is no comparative run
            // or it lacks the line.
            return DbHelper.Select<FinancialDisclosureLineModel>(
                @"SELECT l.TaxonomyLineID, l.LineCode, l.TitleFa, rl.Amount AS CurrentAmount,
                    (SELECT cl.Amount FROM tblFinancialReportingRunLine cl JOIN tblFinancialTaxonomyLine c ON c.TaxonomyLineID = cl.TaxonomyLineID
                     WHERE cl.ReportingRunID = k.ComparativeRunID AND c.LineCode = l.LineCode) AS ComparativeAmount "
                + NoteJoin + @"JOIN tblFinancialReportingRunLine rl ON rl.ReportingRunID = k.ReportingRunID
                  JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = rl.TaxonomyLineID AND l.DisclosureCode = t.DisclosureCode
                  WHERE t.DisclosurePackageNoteID = @noteID ORDER BY l.SortOrder",
                new { noteID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialDisclosureScheduleRowModel> SelectNoteSchedule(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FinancialDisclosureScheduleRowModel>("SELECT * FROM tblFinancialDisclosureScheduleRow WHERE DisclosurePackageNoteID = @noteID ORDER BY SortOrder",
                new { noteID }, SqlCon, SqlTran, DatabaseName);
        }

        // The source voucher rows of the note's lines in the run (period 1) and the comparative run (period 2).
        private static List<FinancialDisclosureTraceModel> SelectSources(Guid noteID, Guid? gAccID, byte periodFilterCode, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // The OR join takes source rows from both runs; with no comparative run only the
            // current run matches, since a comparison with NULL never holds. A null gAccID means
            // every account. The period filter (0 both, 1 current, 2 comparative) runs in memory
            // after all matching rows are fetched, and Amount is on the line's balance side.
            return DbHelper.Select<FinancialDisclosureTraceModel>(
                @"SELECT CASE WHEN s.ReportingRunID = k.ReportingRunID THEN 1 ELSE 2 END AS PeriodCode, s.GSanadID, d.SanadNo, s.SanadDate, s.GAccID, a.AccCode, a.AccName,
                    r.Description, s.Debit, s.Credit, (s.Debit - s.Credit) * l.BalanceSign AS Amount "
                + NoteJoin + @"JOIN tblFinancialReportingRunSource s ON s.ReportingRunID = k.ReportingRunID OR s.ReportingRunID = k.ComparativeRunID
                  JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = s.TaxonomyLineID AND l.DisclosureCode = t.DisclosureCode
                  LEFT JOIN tblSanad d ON d.GSanadID = s.GSanadID LEFT JOIN tblSanadrad r ON r.SanadradId = s.SanadradId LEFT JOIN tblCoding a ON a.GAccID = s.GAccID
                  WHERE t.DisclosurePackageNoteID = @noteID AND (@gAccID IS NULL OR s.GAccID = @gAccID) ORDER BY PeriodCode, s.SanadDate, d.SanadNo",
                new { noteID, gAccID }, SqlCon, SqlTran, DatabaseName).Where(r => periodFilterCode == 0 || r.PeriodCode == periodFilterCode).ToList();
        }

        private static List<AccountRow> SelectAccountRows(Guid noteID, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Decides whether ComparativeAmount is a figure or null, so a package without a
            // comparative run shows null rather than 0.
            bool comparative = DbHelper.Scalar("SELECT k.ComparativeRunID " + NoteJoin + "WHERE t.DisclosurePackageNoteID = @noteID", new { noteID }, SqlCon, SqlTran, DatabaseName) != null;
            // Worked: an account whose current rows hold 100 debit and 40 credit on a debit-side
            // line gets CurrentAmount 60. An account with rows only in the comparative run still
            // gets a row, with current amounts of 0.
            return SelectSources(noteID, null, 0, SqlCon, SqlTran, DatabaseName).GroupBy(r => r.GAccID).OrderBy(g => g.First().AccCode, StringComparer.Ordinal)
                .Select(g => new AccountRow
                {
                    GAccID = g.Key,
                    AccName = g.First().AccName,
                    Debit = g.Where(r => r.PeriodCode == 1).Sum(r => r.Debit),
                    Credit = g.Where(r => r.PeriodCode == 1).Sum(r => r.Credit),
                    CurrentAmount = g.Where(r => r.PeriodCode == 1).Sum(r => r.Amount),
                    ComparativeAmount = comparative ? g.Where(r => r.PeriodCode == 2).Sum(r => r.Amount) : (decimal?)null
                }).ToList();
        }

        private static T Page<T>(List<FinancialDisclosureTraceModel> rows, int pageNumber, int pageSize) where T : FinancialDisclosureTracePageModel, new()
        {
            // pageNumber is 1-based: page 3 of size 20 skips 40 rows and takes up to 20.
            // TotalCount is the count before paging.
            return new T { PageNumber = pageNumber, PageSize = pageSize, TotalCount = rows.Count, Rows = rows.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList() };
        }

        public static List<FinancialDisclosureTraceModel> SelectNoteTrace(Guid noteID, int maxRows, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns the first maxRows rows across both periods, in period, date and
            // voucher-number order.
            return SelectSources(noteID, null, 0, SqlCon, SqlTran, DatabaseName).Take(maxRows).ToList();
        }

        public static List<FinancialDisclosureTraceModel> SelectNoteScheduleTrace(Guid noteID, Guid gAccID, int maxRows, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Works like the note trace, limited to one account of the schedule.
            return SelectSources(noteID, gAccID, 0, SqlCon, SqlTran, DatabaseName).Take(maxRows).ToList();
        }

        public static FinancialDisclosureTracePageModel SelectNoteTracePage(Guid noteID, Guid? gAccID, byte periodFilterCode, int pageNumber, int pageSize, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Page<FinancialDisclosureTracePageModel>(SelectSources(noteID, gAccID, periodFilterCode, SqlCon, SqlTran, DatabaseName), pageNumber, pageSize);
        }

        public static List<FinancialInventorySummaryRowModel> SelectInventorySummary(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Each row reads its account's AccID with one more query, so the number of queries
            // grows with the number of accounts.
            return SelectAccountRows(noteID, SqlCon, SqlTran, DatabaseName).Select(r => new FinancialInventorySummaryRowModel
            {
                InvKalaTypeID = Convert.ToInt32(DbHelper.Scalar("SELECT AccID FROM tblCoding WHERE GAccID = @GAccID", r, SqlCon, SqlTran, DatabaseName)),
                GAccID = r.GAccID,
                TitleFa = r.AccName,
                Debit = r.Debit,
                Credit = r.Credit,
                CurrentAmount = r.CurrentAmount,
                ComparativeAmount = r.ComparativeAmount
            }).ToList();
        }

        public static FinancialInventoryDetailPageModel SelectInventoryDetailPage(Guid noteID, int? invKalaTypeID, byte periodFilterCode, int pageNumber, int pageSize, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Turns the AccID back into a GAccID to filter the source rows. A null invKalaTypeID
            // leaves the filter off and returns every account's rows.
            Guid? gAccID = invKalaTypeID.HasValue
                ? (Guid?)DbHelper.ConvertTo(DbHelper.Scalar("SELECT GAccID FROM tblCoding WHERE AccID = @invKalaTypeID", new { invKalaTypeID }, SqlCon, SqlTran, DatabaseName) ?? Guid.Empty, typeof(Guid))
                : null;
            return Page<FinancialInventoryDetailPageModel>(SelectSources(noteID, gAccID, periodFilterCode, SqlCon, SqlTran, DatabaseName), pageNumber, pageSize);
        }

        public static List<FinancialPpeSummaryRowModel> SelectPpeSummary(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The kind ID here is the GAccID itself, so unlike the inventory summary no lookup is
            // needed.
            return SelectAccountRows(noteID, SqlCon, SqlTran, DatabaseName).Select(r => new FinancialPpeSummaryRowModel
            {
                GChattelsKindID = r.GAccID,
                TitleFa = r.AccName,
                Debit = r.Debit,
                Credit = r.Credit,
                CurrentAmount = r.CurrentAmount,
                ComparativeAmount = r.ComparativeAmount
            }).ToList();
        }

        public static FinancialPpeDetailPageModel SelectPpeDetailPage(Guid noteID, Guid? gChattelsKindID, byte periodFilterCode, int pageNumber, int pageSize, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // gChattelsKindID is used directly as the account filter; null means all accounts.
            return Page<FinancialPpeDetailPageModel>(SelectSources(noteID, gChattelsKindID, periodFilterCode, SqlCon, SqlTran, DatabaseName), pageNumber, pageSize);
        }

        public static List<FinancialRelatedPartyCandidateModel> SelectRelatedPartyCandidates(string searchText, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An empty or null search lists every detail group; otherwise a code or name
            // containing the text matches. The LEFT JOIN keeps groups that have no related-party
            // row, and IsRelatedParty is 1 only for an active one.
            return DbHelper.Select<FinancialRelatedPartyCandidateModel>(
                @"SELECT g.GSubDetailID, g.SubDetailCode, g.SubDetailName, CASE WHEN p.IsActive = 1 THEN 1 ELSE 0 END AS IsRelatedParty, p.RelationTitleFa
                  FROM tblSubDetailGroup g LEFT JOIN tblFinancialRelatedParty p ON p.GSubDetailID = g.GSubDetailID
                  WHERE COALESCE(@searchText, '') = '' OR g.SubDetailCode LIKE CONCAT('%', @searchText, '%') OR g.SubDetailName LIKE CONCAT('%', @searchText, '%')
                  ORDER BY g.SubDetailCode", new { searchText }, SqlCon, SqlTran, DatabaseName);
        }

        public static void SaveRelatedParty(Guid gSubDetailID, string relationTitleFa, string partyTitleOverride, Guid? updatedBy, bool isActive, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A new RelatedPartyID is made on every call but used only when the insert runs.
            object args = new { relatedPartyID = Guid.NewGuid(), gSubDetailID, relationTitleFa, partyTitleOverride, updatedBy, isActive };
            // Updates by GSubDetailID first and inserts only when no row was updated, so this
            // method keeps one related-party row per detail group. Deactivating keeps the row,
            // with IsActive 0.
            if (DbHelper.Execute(@"UPDATE tblFinancialRelatedParty SET RelationTitleFa = @relationTitleFa, PartyTitleOverride = @partyTitleOverride, UpdatedBy = @updatedBy, IsActive = @isActive
                WHERE GSubDetailID = @gSubDetailID", args, SqlCon, SqlTran, DatabaseName) == 0)
                DbHelper.Execute(@"INSERT INTO tblFinancialRelatedParty (RelatedPartyID, GSubDetailID, RelationTitleFa, PartyTitleOverride, UpdatedBy, IsActive)
                    VALUES (@relatedPartyID, @gSubDetailID, @relationTitleFa, @partyTitleOverride, @updatedBy, @isActive)", args, SqlCon, SqlTran, DatabaseName);
        }

        // Each related party's balance (debit less credit of the rows on its detail account) at the end of the run and of the comparative run.
        public static List<FinancialRelatedPartySummaryRowModel> SelectRelatedPartySummary(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // PartyRows joins each voucher row once per run whose range covers it, and the CASE
            // expressions split the sums by run, so a row inside both runs' ranges counts in both.
            // Debit and Credit are the current run's only. The override title wins over the detail
            // group's name, and ComparativeAmount is NULL without a comparative run. Parties with
            // no rows in either run don't appear.
            return DbHelper.Select<FinancialRelatedPartySummaryRowModel>(
                @"SELECT p.RelatedPartyID, COALESCE(p.PartyTitleOverride, g.SubDetailName) AS PartyTitle, p.RelationTitleFa,
                    SUM(CASE WHEN u.ReportingRunID = k.ReportingRunID THEN r.Debit ELSE 0 END) AS Debit,
                    SUM(CASE WHEN u.ReportingRunID = k.ReportingRunID THEN r.Credit ELSE 0 END) AS Credit,
                    SUM(CASE WHEN u.ReportingRunID = k.ReportingRunID THEN r.Debit - r.Credit ELSE 0 END) AS CurrentAmount,
                    CASE WHEN k.ComparativeRunID IS NULL THEN NULL ELSE SUM(CASE WHEN u.ReportingRunID = k.ComparativeRunID THEN r.Debit - r.Credit ELSE 0 END) END AS ComparativeAmount "
                + PartyRows + "LEFT JOIN tblSubDetailGroup g ON g.GSubDetailID = p.GSubDetailID WHERE t.DisclosurePackageNoteID = @noteID GROUP BY p.RelatedPartyID, p.PartyTitleOverride, g.SubDetailName, p.RelationTitleFa, k.ComparativeRunID ORDER BY PartyTitle",
                new { noteID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FinancialRelatedPartyDetailPageModel SelectRelatedPartyDetailPage(Guid noteID, Guid? relatedPartyID, byte periodFilterCode, int pageNumber, int pageSize, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Amount here is plain debit less credit, with no line sign. The period filter (0
            // both, 1 current, 2 comparative) runs in memory before paging, and a null
            // relatedPartyID takes every party.
            List<FinancialDisclosureTraceModel> rows = DbHelper.Select<FinancialDisclosureTraceModel>(
                @"SELECT CASE WHEN u.ReportingRunID = k.ReportingRunID THEN 1 ELSE 2 END AS PeriodCode, s.GSanadID, s.SanadNo, s.SanadDate, r.GAccID, a.AccCode, a.AccName,
                    r.Description, r.Debit, r.Credit, r.Debit - r.Credit AS Amount "
                + PartyRows + "LEFT JOIN tblCoding a ON a.GAccID = r.GAccID WHERE t.DisclosurePackageNoteID = @noteID AND (@relatedPartyID IS NULL OR p.RelatedPartyID = @relatedPartyID) ORDER BY PeriodCode, s.SanadDate, s.SanadNo",
                new { noteID, relatedPartyID }, SqlCon, SqlTran, DatabaseName);
            return Page<FinancialRelatedPartyDetailPageModel>(rows.Where(r => periodFilterCode == 0 || r.PeriodCode == periodFilterCode).ToList(), pageNumber, pageSize);
        }

        // The run's net profit followed by the run's manual tax rows.
        public static List<FinancialTaxStatementLineModel> SelectTaxStatementLines(Guid noteID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // SortOrder 0 puts the profit row first. There is no such row when the run has no
            // FS.PL.NET_PROFIT line.
            List<FinancialTaxStatementLineModel> lines = DbHelper.Select<FinancialTaxStatementLineModel>(
                @"SELECT 0 AS SortOrder, 'PROFIT' AS SectionCode, l.TitleFa AS RowTitleFa, rl.Amount " + NoteJoin
                + @"JOIN tblFinancialReportingRunLine rl ON rl.ReportingRunID = k.ReportingRunID JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = rl.TaxonomyLineID
                  WHERE t.DisclosurePackageNoteID = @noteID AND l.LineCode = 'FS.PL.NET_PROFIT'", new { noteID }, SqlCon, SqlTran, DatabaseName);
            // The manual rows belong to the package's current run, which is found through the
            // note.
            Guid runID = (Guid)DbHelper.ConvertTo(DbHelper.Scalar("SELECT k.ReportingRunID " + NoteJoin + "WHERE t.DisclosurePackageNoteID = @noteID", new { noteID }, SqlCon, SqlTran, DatabaseName), typeof(Guid));
            lines.AddRange(SelectTaxManualRows(runID, SqlCon, SqlTran, DatabaseName).Select(r => new FinancialTaxStatementLineModel
            {
                SortOrder = r.SortOrder,
                SectionCode = r.SectionCode,
                RowTitleFa = r.RowTitleFa,
                Amount = r.Amount,
                IsManual = true
            }));
            return lines;
        }

        public static List<FinancialTaxManualRowModel> SelectTaxManualRows(Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Leaves out rows marked inactive, which is how DeleteTaxManualRow hides them.
            return DbHelper.Select<FinancialTaxManualRowModel>("SELECT * FROM tblFinancialTaxManualRow WHERE ReportingRunID = @reportingRunID AND IsActive = 1 ORDER BY SortOrder",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FinancialTaxManualRowModel SaveTaxManualRow(FinancialTaxManualRowModel row, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The update matches both the row ID and ReportingRunID, so a row can't be moved to
            // another run, and a mismatched run updates nothing.
            if (row.TaxManualRowID == Guid.Empty)
            {
                // The generated ID is written into row, so the caller gets it back in the returned
                // object.
                row.TaxManualRowID = Guid.NewGuid();
                DbHelper.Execute(@"INSERT INTO tblFinancialTaxManualRow (TaxManualRowID, ReportingRunID, SectionCode, RowTitleFa, Amount, SortOrder, IsActive)
                    VALUES (@TaxManualRowID, @ReportingRunID, @SectionCode, @RowTitleFa, @Amount, @SortOrder, @IsActive)", row, SqlCon, SqlTran, DatabaseName);
            }
            else
                DbHelper.Execute(@"UPDATE tblFinancialTaxManualRow SET SectionCode = @SectionCode, RowTitleFa = @RowTitleFa, Amount = @Amount, SortOrder = @SortOrder, IsActive = @IsActive
                    WHERE TaxManualRowID = @TaxManualRowID AND ReportingRunID = @ReportingRunID", row, SqlCon, SqlTran, DatabaseName);
            return row;
        }

        public static void DeleteTaxManualRow(Guid taxManualRowID, Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Soft delete: the row stays with IsActive 0, under the same run check. A frozen
            // schedule keeps the row until the package is rebuilt.
            DbHelper.Execute("UPDATE tblFinancialTaxManualRow SET IsActive = 0 WHERE TaxManualRowID = @taxManualRowID AND ReportingRunID = @reportingRunID",
                new { taxManualRowID, reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        // Per note: its statement lines with an amount, its schedule rows and narrative; a note is covered unless its lines have
        // amounts and it has neither schedule nor narrative.
        public static List<FinancialDisclosureCoverageAuditRowModel> SelectCoverageAudit(Guid disclosurePackageID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // LineCount counts the run's lines for the note that have a non-zero amount;
            // HasNarrative is 1 for any non-empty text.
            List<FinancialDisclosureCoverageAuditRowModel> rows = DbHelper.Select<FinancialDisclosureCoverageAuditRowModel>(
                @"SELECT t.NoteNo, t.DisclosureCode, t.TitleFa,
                    (SELECT COUNT(*) FROM tblFinancialReportingRunLine rl JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = rl.TaxonomyLineID
                     WHERE rl.ReportingRunID = k.ReportingRunID AND l.DisclosureCode = t.DisclosureCode AND rl.Amount <> 0) AS LineCount,
                    (SELECT COUNT(*) FROM tblFinancialDisclosureScheduleRow s WHERE s.DisclosurePackageNoteID = t.DisclosurePackageNoteID) AS ScheduleRowCount,
                    CASE WHEN COALESCE(t.NarrativeText, '') = '' THEN 0 ELSE 1 END AS HasNarrative "
                + NoteJoin + "WHERE t.DisclosurePackageID = @disclosurePackageID ORDER BY t.NoteNo",
                new { disclosurePackageID }, SqlCon, SqlTran, DatabaseName);
            // Worked: LineCount 2 with no schedule rows and no narrative is uncovered; LineCount 0
            // is covered whatever else holds.
            foreach (FinancialDisclosureCoverageAuditRowModel row in rows)
                row.IsCovered = row.LineCount == 0 || row.ScheduleRowCount > 0 || row.HasNarrative;
            return rows;
        }

        public static List<FinancialBorrowingManualRowModel> SelectBorrowingManualRows(Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Applies the same active-only filter as the tax rows.
            return DbHelper.Select<FinancialBorrowingManualRowModel>("SELECT * FROM tblFinancialBorrowingManualRow WHERE ReportingRunID = @reportingRunID AND IsActive = 1 ORDER BY SortOrder",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        public static FinancialBorrowingManualRowModel SaveBorrowingManualRow(FinancialBorrowingManualRowModel row, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Follows the same insert-or-update rule as the tax rows: the update needs both the
            // row ID and its run, and a new row's ID is written back into row.
            if (row.BorrowingRowID == Guid.Empty)
            {
                row.BorrowingRowID = Guid.NewGuid();
                DbHelper.Execute(@"INSERT INTO tblFinancialBorrowingManualRow (BorrowingRowID, ReportingRunID, LenderName, CurrentAmount, ComparativeAmount, SortOrder, IsActive)
                    VALUES (@BorrowingRowID, @ReportingRunID, @LenderName, @CurrentAmount, @ComparativeAmount, @SortOrder, @IsActive)", row, SqlCon, SqlTran, DatabaseName);
            }
            else
                DbHelper.Execute(@"UPDATE tblFinancialBorrowingManualRow SET LenderName = @LenderName, CurrentAmount = @CurrentAmount, ComparativeAmount = @ComparativeAmount,
                    SortOrder = @SortOrder, IsActive = @IsActive WHERE BorrowingRowID = @BorrowingRowID AND ReportingRunID = @ReportingRunID", row, SqlCon, SqlTran, DatabaseName);
            return row;
        }

        public static void DeleteBorrowingManualRow(Guid borrowingRowID, Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Soft delete tied to the run; schedules already frozen keep the row until the package
            // is rebuilt.
            DbHelper.Execute("UPDATE tblFinancialBorrowingManualRow SET IsActive = 0 WHERE BorrowingRowID = @borrowingRowID AND ReportingRunID = @reportingRunID",
                new { borrowingRowID, reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
