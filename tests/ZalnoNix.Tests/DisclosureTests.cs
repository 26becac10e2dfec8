/*
 * Exercises the cash-flow classification and disclosure-note services against a database where a
 * small chart of accounts and one sub-detail party are seeded once. Each test posts the same five
 * vouchers for its own year through MapYear and maps every account to a taxonomy line. All
 * expected figures below come from those postings: cash box 850,000, bank 100,000, receivable
 * 200,000, inventory 150,000 and a profit of 300,000. The cash-flow test takes a classification
 * set from draft to activation and then opens a second version. The disclosure tests build a
 * package from a calculation run, read its notes, schedules and traces, edit manual rows and print
 * from a snapshot.
 */
using JalnovoAccData;
using JalnovoAccModel;
using JalnovoAccModel.FinancialReporting;
using ZalnoNix.FinancialReporting;
using Xunit;

namespace ZalnoNix.Tests
{
    /// <summary>
    /// Each test passes its own financial year (1403, 1404, 1405) to every call, so each test's
    /// figures come only from the vouchers it posts for that year, although the seeded accounts are
    /// shared.
    /// </summary>
    public class DisclosureTests : DatabaseTest
    {
        private readonly FinancialReportingCashFlowClassificationBLL cashFlow = new FinancialReportingCashFlowClassificationBLL();
        private readonly FinancialReportingDisclosureBLL disclosure = new FinancialReportingDisclosureBLL();
        private readonly FinancialReportingCalculationBLL calculation = new FinancialReportingCalculationBLL();
        /// <summary>
        /// The field is static so that instances constructed after seeding, which return early from
        /// the constructor, still see the party created by the instance that did the seeding.
        /// Nothing else assigns it.
        /// </summary>
        private static Guid party;

        public DisclosureTests(DatabaseFixture f) : base(f)
        {
            // Seeding runs only while account "1" is missing, so the accounts and the party are
            // created once per database rather than once per test.
            if (AccountCodeData.SelectByCode("1") != null)
                return;
            foreach (string account in new[] { "1:دارایی‌ها", "11:موجودی نقد", "1101:صندوق", "1102:بانک ملت", "13:دریافتنی‌ها", "1301:دریافتنی تجاری", "1401:موجودی کالا",
                "5101:سرمایه ثبت‌شده", "6101:فروش کالا", "8101:هزینه حقوق کارکنان" })
            {
                string[] parts = account.Split(':');
                // The parent code drops the last two characters of a code longer than two and the
                // last one otherwise, so "1101" looks up "11" and "11" looks up "1". For "1401",
                // "5101", "6101" and "8101" the two-character parent is not in this list; when the
                // lookup returns null, Guid.Empty is passed as the parent.
                AccountCodeView parent = AccountCodeData.SelectByCode(parts[0].Substring(0, parts[0].Length - (parts[0].Length > 2 ? 2 : 1)));
                // The level argument is the code length for one- and two-character codes and 3 for
                // anything longer, so "1" is level 1, "11" is level 2 and "1101" is level 3.
                AccountCodeData.Insert(parts[0], parts[1], 0, 0, 0, 0, parent == null ? Guid.Empty : parent.GAccID, parts[0].Length > 2 ? 3 : parts[0].Length, true, Guid.Empty, 0, false, false);
            }
            // The returned id is kept for Post, which attaches it to every row on 1301. The value
            // "2001" is what the related-party search in the third test finds the party by.
            party = SubDetailGroupDAL.Insert(Guid.NewGuid(), "شرکت نیک", "", "1", "2001", 0, Guid.Empty);
        }

        /// <summary>
        /// The lookup result is dereferenced directly, so an unseeded code fails here with a
        /// NullReferenceException.
        /// </summary>
        private static Guid Acc(string code) => AccountCodeData.SelectByCode(code).GAccID;

        /// <summary>
        /// Builds one voucher with one row per tuple and returns the id that SanadData.Insert
        /// returns. Only rows on 1301 carry the party as sub-detail, which is what lets the
        /// receivable be summarised per party later. Each row's description is its account code.
        /// </summary>
        private static Guid Post(string date, params (string Code, decimal Debit, decimal Credit)[] rows)
        {
            return SanadData.Insert(new SanadModel
            {
                SanadDate = date,
                lstSanadrad = rows.Select(r => new SanadradModel { GAccID = Acc(r.Code), GSubDetailID = r.Code == "1301" ? party : Guid.Empty, Debit = r.Debit, Credit = r.Credit, Description = r.Code }).ToList()
            });
        }

        // Capital into the cash box, a credit sale to the party, salaries from the bank, the party paying into the bank and
        // goods bought from the cash box; each account mapped on its own line, the party's receivable on receivableLine.
        private static void MapYear(int year, string receivableLine)
        {
            // Tracing the five vouchers gives: cash box 1,000,000 − 150,000 = 850,000; bank
            // −200,000 + 300,000 = 100,000; receivable 500,000 − 300,000 = 200,000; inventory
            // 150,000; capital and sales credited 1,000,000 and 500,000; salaries debited 200,000.
            // Profit is therefore 500,000 − 200,000 = 300,000.
            Post(year + "/01/01", ("1101", 1000000, 0), ("5101", 0, 1000000));
            Post(year + "/02/10", ("1301", 500000, 0), ("6101", 0, 500000));
            Post(year + "/03/05", ("8101", 200000, 0), ("1102", 0, 200000));
            Post(year + "/04/01", ("1102", 300000, 0), ("1301", 0, 300000));
            Post(year + "/05/01", ("1401", 150000, 0), ("1101", 0, 150000));
            FinancialReportingFoundationBLL foundation = new FinancialReportingFoundationBLL();
            // Lines come from the taxonomy version active for the year. The Single call below
            // throws if a mapped line code is missing from that version or occurs twice.
            List<FinancialTaxonomyLineModel> lines = foundation.GetTaxonomyLines(foundation.GetActiveTaxonomyVersion(year).TaxonomyVersionID);
            FinancialReportingMappingBLL mapping = new FinancialReportingMappingBLL();
            // Each entry is "account:line suffix", and the suffix gets an "FS." prefix to match
            // LineCode. The last AssignAccount argument is false here, whereas the descendants
            // test passes true on parent accounts whose children then take the mapping.
            foreach (string map in new[] { "1101:SFP.A.CA.CASH", "1102:SFP.A.CA.CASH", "1301:" + receivableLine, "1401:SFP.A.CA.INVENTORY", "5101:SFP.E.CAPITAL", "6101:PL.REV.SALES_GOODS", "8101:PL.OPEX.EMPLOYEE" })
                mapping.AssignAccount(year, Acc(map.Split(':')[0]), lines.Single(l => l.LineCode == "FS." + map.Split(':')[1]).TaxonomyLineID, false);
            // Calculation needs an active mapping set for the year; the reporting tests show
            // Calculate refusing a year without one.
            mapping.ActivateMappingForCalculation(year, year + "/12/29");
        }

        /// <summary>
        /// Takes one cash-flow classification set through drafting, suggestions, validation and
        /// activation, then opens a second version copied from it, and ends with argument checks.
        /// </summary>
        [Fact]
        public void CashFlow_DraftSuggestClassifyValidateActivate()
        {
            MapYear(1403, "SFP.A.CA.TRADE_REC");
            // An extra voucher is posted and its OperKind set to 1. Its 460 and 60 amounts appear
            // in none of the candidates below, where 1301 stays at 300,000 and 5101 at 1,000,000,
            // so that voucher is left out of the candidates.
            Sql("UPDATE tblSanad SET OperKind = 1 WHERE GSanadID = @id", new { id = Post("1403/01/01", ("1101", 460, 0), ("5101", 0, 400), ("1301", 0, 60)) });
            Assert.Null(cashFlow.GetCurrentSet(1403));
            FinancialCashFlowClassificationSetModel draft = cashFlow.CreateDraft(1403);
            Guid id = draft.CashFlowClassificationSetID;
            // A second CreateDraft for the same year returns the existing draft's id instead of
            // opening another set. The first draft has SetNo 1 and status 0.
            Assert.Equal((1, (byte)0, id), (draft.SetNo, draft.StatusCode, cashFlow.CreateDraft(1403).CashFlowClassificationSetID));
            List<FinancialCashFlowTargetLineModel> targets = cashFlow.GetTargets(id);
            Assert.Equal(16, targets.Count);

            List<FinancialCashFlowAccountCandidateModel> candidates = cashFlow.GetCandidatesWithSuggestions(1403, id);
            // Candidates are the accounts on the other side of each cash movement, ordered by
            // code: the 300,000 received from the receivable, the 150,000 paid for goods, the
            // 1,000,000 capital receipt and the 200,000 of salaries. Direction 1 marks money in
            // and 2 money out. The credit sale on 6101 never touches cash, so it is absent. Only
            // the salaries suggestion has confidence 99.
            Assert.Equal(new[] { ("1301", 1, 300000m, "FS.CF.OP.OTHER_OPER_RECEIPTS", 50), ("1401", 2, 150000m, "FS.CF.OP.OTHER_OPER_PAYMENTS", 50),
                ("5101", 1, 1000000m, "FS.CF.OP.OTHER_OPER_RECEIPTS", 50), ("8101", 2, 200000m, "FS.CF.OP.EMPLOYEE_PAYMENTS", 99) },
                candidates.Select(c => (c.AccCode, (int)c.DirectionCode, c.Amount, c.SuggestionLineCode, c.SuggestionConfidence)));
            // A candidate also reports the line its own account is mapped to, here the
            // trade-receivable line that MapYear assigned.
            Assert.Equal("FS.SFP.A.CA.TRADE_REC", candidates[0].CounterpartLineCode);

            // With threshold 90 only the salaries suggestion at 99 qualifies, so exactly one
            // classification is written.
            Assert.Equal(1, cashFlow.ApplyHighConfidenceSuggestions(1403, id, 90));
            FinancialCashFlowClassificationValidationModel validation = cashFlow.Validate(1403, id);
            // One of four candidates is resolved and three remain open, so activation is refused.
            Assert.Equal((4, 1, 3, false), (validation.CandidateCount, validation.ResolvedCount, validation.UnresolvedCount, validation.CanActivate));
            Assert.Equal("نسخه طبقه‌بندی جریان نقدی از نظر ساختاری قابل فعال‌سازی نیست.", Assert.Throws<InvalidOperationException>(() => cashFlow.Activate(1403, id)).Message);

            Guid capital = targets.Single(t => t.LineCode == "FS.CF.FIN.CAPITAL_RECEIPT").TaxonomyLineID;
            cashFlow.SaveClassification(id, candidates[2], capital, "افزایش سرمایه");
            // Saving the same candidate twice leaves one classification: the resolved count rises
            // from 1 to 2, not to 3.
            cashFlow.SaveClassification(id, candidates[2], capital, "افزایش سرمایه");
            Assert.Equal(2, cashFlow.Validate(1403, id).ResolvedCount);
            cashFlow.DeleteClassification(id, candidates[2]);
            // After the capital classification is deleted, threshold 50 applies the three open
            // suggestions for receivable, goods and capital. The salaries candidate is already
            // classified and is not counted again.
            Assert.Equal(3, cashFlow.ApplyHighConfidenceSuggestions(1403, id, 50));
            // Saving the capital line after the suggestion has been applied overrides it, leaving
            // all four candidates resolved.
            cashFlow.SaveClassification(id, candidates[2], capital, "افزایش سرمایه");
            Assert.True(cashFlow.Validate(1403, id).CanActivate);
            // The same set validated against a different year cannot activate, so a set is bound
            // to the year it was drafted for.
            Assert.False(cashFlow.Validate(1402, id).CanActivate);
            cashFlow.Activate(1403, id);
            Assert.Equal((id, (byte)1), (cashFlow.GetCurrentSet(1403).CashFlowClassificationSetID, cashFlow.GetCurrentSet(1403).StatusCode));

            FinancialCashFlowClassificationSetModel next = cashFlow.CreateDraft(1403);
            // A draft opened while a set is active gets SetNo 2 and records the active set as its
            // source.
            Assert.Equal((2, id), (next.SetNo, next.SourceSetID.Value));
            // The new draft carries over its source's classifications, so 5101 already targets the
            // capital-receipt line.
            Assert.Equal(capital, cashFlow.GetCandidatesWithSuggestions(1403, next.CashFlowClassificationSetID).Single(c => c.AccCode == "5101").TargetTaxonomyLineID);
            cashFlow.Activate(1403, next.CashFlowClassificationSetID);
            Assert.Equal(next.CashFlowClassificationSetID, cashFlow.GetCurrentSet(1403).CashFlowClassificationSetID);

            // An empty set id or an empty target line is rejected with these messages. A null
            // candidate throws ArgumentNullException, and a threshold above 100 or year 0 is out
            // of range. An empty set id yields no targets rather than an exception.
            Assert.StartsWith("setID is required.", Assert.Throws<ArgumentException>(() => cashFlow.SaveClassification(Guid.Empty, candidates[0], capital, "")).Message);
            Assert.StartsWith("Target cash-flow line is required.", Assert.Throws<ArgumentException>(() => cashFlow.SaveClassification(id, candidates[0], Guid.Empty, "")).Message);
            Assert.Throws<ArgumentNullException>(() => cashFlow.SaveClassification(id, null, capital, ""));
            Assert.Throws<ArgumentOutOfRangeException>(() => cashFlow.ApplyHighConfidenceSuggestions(1403, id, 101));
            Assert.Throws<ArgumentOutOfRangeException>(() => cashFlow.GetCurrentSet(0));
            Assert.Empty(cashFlow.GetTargets(Guid.Empty));
        }

        /// <summary>
        /// Builds a package from a full-year run and reads the cash, inventory and PPE notes with
        /// their schedules and traces. It also saves narrative content, then rebuilds the package
        /// against a comparative run.
        /// </summary>
        [Fact]
        public void Disclosure_PackageNotesContentSchedulesAndTraces()
        {
            MapYear(1404, "SFP.A.CA.TRADE_REC");
            Guid run = calculation.Calculate(1404, "1404/01/01", "1404/12/29").ReportingRunID;
            Guid profile = calculation.GetPresentationProfiles(run).Single().PresentationProfileID;
            FinancialDisclosurePackageModel package = disclosure.EnsurePackage(run, null, profile, false);
            // Calling again with the same run and profile returns the same package id instead of
            // creating another package.
            Assert.Equal(package.DisclosurePackageID, disclosure.EnsurePackage(run, null, profile, false).DisclosurePackageID);
            List<FinancialDisclosureNoteModel> notes = disclosure.GetNotes(package.DisclosurePackageID);
            // Seven notes are created in this fixed order, and the indexes 0 and 2 used next rely
            // on that order.
            Assert.Equal(new[] { "NOTE.CASH", "NOTE.RECEIVABLES", "NOTE.INVENTORY", "NOTE.PPE", "NOTE.RELATED_PARTIES", "NOTE.BORROWINGS_MANUAL", "NOTE.TAX" }, notes.Select(n => n.DisclosureCode));
            Guid cash = notes[0].DisclosurePackageNoteID, inventory = notes[2].DisclosurePackageNoteID;

            // The cash note has one statement line holding the cash total 850,000 + 100,000 =
            // 950,000. Its comparative is null because no comparative run was given.
            Assert.Equal(("FS.SFP.A.CA.CASH", 950000m, (decimal?)null), disclosure.GetNoteLines(cash).Select(l => (l.LineCode, l.CurrentAmount, l.ComparativeAmount)).Single());
            // The schedule splits that total by account title: 850,000 in the cash box and 100,000
            // in the bank.
            Assert.Equal(new[] { ("صندوق", 850000m), ("بانک ملت", 100000m) }, disclosure.GetNoteSchedule(cash).Select(r => (r.RowTitleFa, r.CurrentAmount)));
            // Four voucher rows touch the two cash accounts: the capital receipt and the goods
            // purchase on the cash box, and the salaries payment and the customer receipt on the
            // bank.
            Assert.Equal(4, disclosure.GetNoteTrace(cash, 0).Count);
            // The bank's trace lists its signed movements in posting order: −200,000 for salaries,
            // then +300,000 from the customer.
            Assert.Equal(new[] { -200000m, 300000m }, disclosure.GetNoteScheduleTrace(cash, Acc("1102"), 10).Select(t => t.Amount));
            // With these arguments the page comes back as page 1 with size 1000, not the 0 and 7
            // passed. It counts all four cash rows, and the first row is dated at the start of the
            // year.
            FinancialDisclosureTracePageModel page = disclosure.GetNoteTracePage(cash, null, 9, 0, 7);
            Assert.Equal((1, 1000, 4, "1404/01/01"), (page.PageNumber, page.PageSize, page.TotalCount, page.Rows[0].SanadDate));

            Guid user = Guid.NewGuid();
            // Saving with status 7 stores status 5 and records the given user as UpdatedBy.
            Assert.Equal(((byte)5, user), (disclosure.SaveNoteContent(cash, "صندوق و حساب جاری بانک.", 7, user).ContentStatusCode, disclosure.GetNoteContent(cash).UpdatedBy.Value));
            // A whitespace-only narrative is stored with status 0 even though 10 is passed. The
            // next call restores the text with status 10, which the comparative section checks.
            Assert.Equal(0, disclosure.SaveNoteContent(cash, " ", 10, null).ContentStatusCode);
            disclosure.SaveNoteContent(cash, "صندوق و حساب جاری بانک.", 10, user);

            FinancialInventorySummaryRowModel stock = disclosure.GetInventorySummary(inventory).Single();
            // The single inventory row is the 150,000 debit on 1401, which is also its current
            // amount.
            Assert.Equal(("موجودی کالا", 150000m, 150000m), (stock.TitleFa, stock.Debit, stock.CurrentAmount));
            // The summary row's InvKalaTypeID selects the detail page, whose only row is account
            // 1401.
            FinancialInventoryDetailPageModel stockPage = disclosure.GetInventoryDetailPage(inventory, stock.InvKalaTypeID, 1, 1, 200);
            Assert.Equal((1, "1401"), (stockPage.TotalCount, stockPage.Rows.Single().AccCode));
            // No account is mapped to the PPE line, so its summary is empty and its detail page
            // counts nothing.
            Assert.Empty(disclosure.GetPpeSummary(notes[3].DisclosurePackageNoteID));
            Assert.Equal(0, disclosure.GetPpeDetailPage(notes[3].DisclosurePackageNoteID, null, 0, 1, 100).TotalCount);

            // A comparative run (to the end of the second month) rebuilds the package; the narrative stays.
            Guid previous = calculation.Calculate(1404, "1404/01/01", "1404/02/31").ReportingRunID;
            package = disclosure.EnsurePackage(run, previous, profile, false);
            // The cash note id is read again from the rebuilt package rather than reusing the
            // earlier id.
            cash = disclosure.GetNotes(package.DisclosurePackageID)[0].DisclosurePackageNoteID;
            // At the end of the second month the cash box held only the 1,000,000 capital and the
            // bank held 0. These become the comparative column beside the year-end 850,000 and
            // 100,000.
            Assert.Equal(new[] { ("صندوق", 850000m, (decimal?)1000000m), ("بانک ملت", 100000m, (decimal?)0m) }, disclosure.GetNoteSchedule(cash).Select(r => (r.RowTitleFa, r.CurrentAmount, r.ComparativeAmount)));
            Assert.Equal(1000000m, disclosure.GetNoteLines(cash).Single().ComparativeAmount);
            // The narrative text and status 10 saved before the rebuild are still on the cash
            // note.
            Assert.Equal(((byte)10, "صندوق و حساب جاری بانک."), (disclosure.GetNoteContent(cash).ContentStatusCode, disclosure.GetNoteContent(cash).NarrativeText));
            // Only the capital receipt falls inside the comparative period, so this trace page
            // counts one row.
            Assert.Equal(1, disclosure.GetNoteTracePage(cash, null, 2, 1, 500).TotalCount);

            // Empty run, profile and note ids are rejected with these messages, while GetNotes on
            // an empty package id returns an empty list.
            Assert.Equal("Run سال جاری معتبر نیست.", Assert.Throws<ArgumentException>(() => disclosure.EnsurePackage(Guid.Empty, null, profile, false)).Message);
            Assert.Equal("قالب ارائه معتبر نیست.", Assert.Throws<ArgumentException>(() => disclosure.EnsurePackage(run, null, Guid.Empty, false)).Message);
            Assert.Equal("یادداشت انتخاب نشده است.", Assert.Throws<ArgumentException>(() => disclosure.SaveNoteContent(Guid.Empty, "", 0, null)).Message);
            Assert.Empty(disclosure.GetNotes(Guid.Empty));
        }

        /// <summary>
        /// With the receivable mapped to the related-party line, this test flags the party as
        /// related and checks its balance and paging. It adds and removes manual tax and borrowing
        /// rows, then rebuilds the package and prints two notes from a snapshot.
        /// </summary>
        [Fact]
        public void Disclosure_RelatedPartiesTaxBorrowingsCoverageAndPrint()
        {
            MapYear(1405, "SFP.A.CA.RELATED_REC");
            Guid run = calculation.Calculate(1405, "1405/01/01", "1405/12/29").ReportingRunID;
            Guid profile = calculation.GetPresentationProfiles(run).Single().PresentationProfileID;
            FinancialDisclosurePackageModel package = disclosure.EnsurePackage(run, null, profile, false);
            FinancialDisclosureCoverageAuditRowModel related = disclosure.GetCoverageAudit(package.DisclosurePackageID).Single(r => r.DisclosureCode == "NOTE.RELATED_PARTIES");
            // Before any party is flagged, the related-party note has its statement line but no
            // schedule rows, so coverage reports it as not covered.
            Assert.Equal((1, 0, false), (related.LineCount, related.ScheduleRowCount, related.IsCovered));

            // Candidates are found here by a fragment of the party title and below by the party's
            // code "2001".
            Assert.False(disclosure.GetRelatedPartyCandidates("نیک").Single().IsRelatedParty);
            disclosure.SaveRelatedParty(party, "شرکت هم‌گروه", null, true);
            Assert.Equal((true, "شرکت هم‌گروه"), disclosure.GetRelatedPartyCandidates("2001").Select(c => (c.IsRelatedParty, c.RelationTitleFa)).Single());
            // A blank relation title is refused when the party is marked related, and an empty
            // sub-detail id is refused.
            Assert.Equal("عنوان رابطه برای شخص وابسته الزامی است.", Assert.Throws<ArgumentException>(() => disclosure.SaveRelatedParty(party, " ", null, true)).Message);
            Assert.Equal("تفصیلی انتخاب نشده است.", Assert.Throws<ArgumentException>(() => disclosure.SaveRelatedParty(Guid.Empty, "x", null, true)).Message);
            Guid relatedNote = disclosure.GetNotes(package.DisclosurePackageID).Single(n => n.DisclosureCode == "NOTE.RELATED_PARTIES").DisclosurePackageNoteID;
            FinancialRelatedPartySummaryRowModel balance = disclosure.GetRelatedPartySummary(relatedNote).Single();
            // The party's receivable is 500,000 debit from the credit sale and 300,000 credit from
            // its payment, leaving a 200,000 balance.
            Assert.Equal(("شرکت نیک", 500000m, 300000m, 200000m), (balance.PartyTitle, balance.Debit, balance.Credit, balance.CurrentAmount));
            FinancialRelatedPartyDetailPageModel partyPage = disclosure.GetRelatedPartyDetailPage(relatedNote, balance.RelatedPartyID, 0, 1, 1);
            // A requested page size of 1 comes back as 250, and both of the party's voucher rows
            // are counted.
            Assert.Equal((250, 2), (partyPage.PageSize, partyPage.TotalCount));

            FinancialTaxManualRowModel tax = disclosure.SaveTaxManualRow(new FinancialTaxManualRowModel { ReportingRunID = run, RowTitleFa = "هزینه‌های غیرقابل قبول", Amount = 20000 });
            // A new tax row given only run, title and amount is stored in section "OTHER" with
            // sort order 10 and marked active.
            Assert.Equal(("OTHER", 10, true), (tax.SectionCode, tax.SortOrder, tax.IsActive));
            Guid taxNote = disclosure.GetNotes(package.DisclosurePackageID).Single(n => n.DisclosureCode == "NOTE.TAX").DisclosurePackageNoteID;
            // The tax statement starts with the computed net profit of 300,000 and then lists the
            // manual row, flagged as manual.
            Assert.Equal(new[] { ("سود (زیان) خالص", 300000m, false), ("هزینه‌های غیرقابل قبول", 20000m, true) }, disclosure.GetTaxStatementLines(taxNote).Select(l => (l.RowTitleFa, l.Amount, l.IsManual)));
            tax.Amount = 25000;
            // Saving the returned model again updates that row, so the run still has a single row,
            // now at 25,000.
            disclosure.SaveTaxManualRow(tax);
            Assert.Equal(25000m, disclosure.GetTaxManualRows(run).Single().Amount);
            disclosure.DeleteTaxManualRow(tax.TaxManualRowID, run);
            Assert.Empty(disclosure.GetTaxManualRows(run));

            FinancialBorrowingManualRowModel loan = disclosure.SaveBorrowingManualRow(new FinancialBorrowingManualRowModel { ReportingRunID = run, LenderName = "بانک ملت", CurrentAmount = 400000 });
            disclosure.SaveBorrowingManualRow(new FinancialBorrowingManualRowModel { ReportingRunID = run, LenderName = "بانک صادرات", CurrentAmount = 100000, SortOrder = 20 });
            // The first borrowing row gets sort order 10 by default and the second is given 20.
            // Index 1 is the second row, which is deleted.
            disclosure.DeleteBorrowingManualRow(disclosure.GetBorrowingManualRows(run)[1].BorrowingRowID, run);
            Assert.Equal((loan.BorrowingRowID, 10), disclosure.GetBorrowingManualRows(run).Select(r => (r.BorrowingRowID, r.SortOrder)).Single());

            package = disclosure.EnsurePackage(run, null, profile, true);
            Assert.All(disclosure.GetCoverageAudit(package.DisclosurePackageID), r => Assert.True(r.IsCovered));
            Guid snapshot = calculation.CreatePresentationSnapshot(run, null, profile, 1, "چاپ").PresentationSnapshotID;
            FinancialReportingPrintBLL print = new FinancialReportingPrintBLL();
            // Print packages are read by snapshot id. Borrowing rows use the lender name as title
            // with its 400,000 amount, and related-party rows show the party's 200,000 balance.
            Assert.Equal(("بانک ملت", 400000m), print.GetPackage(snapshot, "BORROWINGS").BorrowingRows.Select(r => (r.RowTitleFa, r.CurrentAmount)).Single());
            Assert.Equal(("شرکت نیک", 200000m), print.GetPackage(snapshot, "RELATED").RelatedPartyRows.Select(r => (r.RowTitleFa, r.CurrentAmount)).Single());

            // The manual-row saves reject a null model, a missing run, a missing tax title and a
            // missing lender name.
            Assert.Throws<ArgumentNullException>(() => disclosure.SaveTaxManualRow(null));
            Assert.Equal("Run صورت مالی نامعتبر است.", Assert.Throws<ArgumentException>(() => disclosure.SaveTaxManualRow(new FinancialTaxManualRowModel { RowTitleFa = "x" })).Message);
            Assert.Equal("عنوان ردیف مالیاتی الزامی است.", Assert.Throws<ArgumentException>(() => disclosure.SaveTaxManualRow(new FinancialTaxManualRowModel { ReportingRunID = run })).Message);
            Assert.Equal("نام بانک / تأمین‌کننده الزامی است.", Assert.Throws<ArgumentException>(() => disclosure.SaveBorrowingManualRow(new FinancialBorrowingManualRowModel { ReportingRunID = run })).Message);
        }
    }
}
