/*
 * Checks the financial-reporting foundation data, account mapping, statement calculation, equity
 * changes and printing against a chart of accounts seeded once. Each test posts for its own year,
 * and where a calculation is needed MapYear applies suggestions, excludes the memo account 9999
 * and activates the mapping. The postings give cash of 1,000,000 − 200,000 = 800,000, a receivable
 * of 500,000 and a profit of 500,000 − 200,000 = 300,000. Total assets and total liabilities plus
 * equity therefore both equal 1,300,000. The tests follow this data from mapping sets through
 * runs, presentation lines and snapshots to printable packages.
 */
using JalnovoAccData;
using JalnovoAccModel;
using JalnovoAccModel.FinancialReporting;
using ZalnoNix.FinancialReporting;
using Xunit;

namespace ZalnoNix.Tests
{
    public class FinancialReportingTests : DatabaseTest
    {
        private readonly FinancialReportingFoundationBLL foundation = new FinancialReportingFoundationBLL();
        private readonly FinancialReportingMappingBLL mapping = new FinancialReportingMappingBLL();
        private readonly FinancialReportingCalculationBLL calculation = new FinancialReportingCalculationBLL();

        public FinancialReportingTests(DatabaseFixture f) : base(f)
        {
            // Seeding is skipped once account "1" exists, so the chart is created once per
            // database. Accounts 7701 and 7702 never receive postings; they are used only by the
            // legacy-formula suggestions.
            if (AccountCodeData.SelectByCode("1") != null)
                return;
            foreach (string account in new[] { "1:دارایی‌ها", "11:موجودی نقد", "1101:صندوق", "1102:بانک ملت", "13:دریافتنی‌ها", "1301:دریافتنی تجاری",
                "5101:سرمایه ثبت‌شده", "6101:فروش کالا", "8101:هزینه حقوق کارکنان", "7701:حساب قدیمی الف", "7702:حساب قدیمی ب", "9999:حساب انتظامی" })
            {
                string[] parts = account.Split(':');
                // The parent code drops two trailing characters of a longer code and one
                // otherwise; when the lookup returns null, as for "9999", whose "99" is not
                // seeded, Guid.Empty is passed as the parent.
                AccountCodeView parent = AccountCodeData.SelectByCode(parts[0].Substring(0, parts[0].Length - (parts[0].Length > 2 ? 2 : 1)));
                // The level is 3 for codes longer than two characters, otherwise the code length.
                AccountCodeData.Insert(parts[0], parts[1], 0, 0, 0, 0, parent == null ? Guid.Empty : parent.GAccID, parts[0].Length > 2 ? 3 : parts[0].Length, true, Guid.Empty, 0, false, false);
            }
        }

        /// <summary>
        /// A code that was never seeded fails here, because the lookup result is dereferenced
        /// directly.
        /// </summary>
        private static Guid Acc(string code) => AccountCodeData.SelectByCode(code).GAccID;

        private static Guid Post(string date, params (string Code, decimal Debit, decimal Credit)[] rows)
        {
            // Unlike the disclosure tests' helper, no row carries a sub-detail. Each row's
            // description is its account code.
            return SanadData.Insert(new SanadModel
            {
                SanadDate = date,
                lstSanadrad = rows.Select(r => new SanadradModel { GAccID = Acc(r.Code), Debit = r.Debit, Credit = r.Credit, Description = r.Code }).ToList()
            });
        }

        // Capital paid into the cash box, a credit sale, salaries paid from the bank, and a memo entry on 9999.
        private static void PostYear(int year)
        {
            Post(year + "/01/01", ("1101", 1000000, 0), ("5101", 0, 1000000));
            Post(year + "/02/10", ("1301", 500000, 0), ("6101", 0, 500000));
            Post(year + "/03/05", ("8101", 200000, 0), ("1102", 0, 200000));
            // The memo voucher debits and credits 9999 with 5,000 each, so the account nets to
            // zero but still counts as having movement.
            Post(year + "/04/01", ("9999", 5000, 0), ("9999", 0, 5000));
        }

        private FinancialMappingSetModel MapYear(int year)
        {
            PostYear(year);
            string end = year + "/12/29";
            // Six suggestions reach confidence 80: the five mapped at 90 in the mapping test plus
            // sales at 85. Account 9999 gets no suggestion, so it is excluded next; otherwise it
            // would remain an unmapped account with movement and validation would fail.
            Assert.Equal(6, mapping.ApplyHighConfidenceSuggestionsForCalculation(year, end, 80));
            mapping.ExcludeAccount(year, Acc("9999"), "حساب انتظامی");
            Assert.True(mapping.ValidateMappingForCalculation(year, end).CanActivate);
            mapping.ActivateMappingForCalculation(year, end);
            return mapping.GetCurrentMappingSet(year);
        }

        /// <summary>
        /// Single throws if the code is absent from the lines or appears more than once.
        /// </summary>
        private static decimal Amount(List<FinancialStatementLineViewModel> lines, string code) => lines.Single(l => l.LineCode == code).Amount;

        /// <summary>
        /// Confirms the seeded taxonomy has the mappable lines, a parent-first tree, one default
        /// profile and two validation rules.
        /// </summary>
        [Fact]
        public void Foundation_SeedHoldsTheTaxonomyProfileAndRules()
        {
            Assert.True(foundation.GetFoundationStatus().IsReady);
            FinancialTaxonomyVersionModel version = foundation.GetActiveTaxonomyVersion(1403);
            List<FinancialTaxonomyLineModel> lines = foundation.GetTaxonomyLines(version.TaxonomyVersionID);
            string[] named = ("SFP.A.CA.CASH SFP.A.CA.ST_INV SFP.A.CA.TRADE_REC SFP.A.CA.NOTES_REC SFP.A.CA.OTHER_REC SFP.A.CA.RELATED_REC SFP.A.CA.INVENTORY SFP.A.CA.PREPAY "
                + "SFP.A.NCA.PPE SFP.A.NCA.INTANGIBLE SFP.A.NCA.LT_INV SFP.A.NCA.OTHER_NCA SFP.L.CL.TRADE_PAY SFP.L.CL.OTHER_PAY SFP.L.CL.RELATED_PAY SFP.L.CL.ADVANCE "
                + "SFP.L.CL.ST_BORROW SFP.L.NCL.EMP_BENEFIT SFP.E.CAPITAL SFP.E.LEGAL_RESERVE SFP.E.OTHER_RESERVE PL.COS.GOODS PL.OPEX.EMPLOYEE PL.OPEX.DEPRECIATION "
                + "PL.FIN.FINANCE_COST PL.FIN.FX_GAIN_LOSS PL.FIN.FINANCE_INCOME PL.REV.RETURNS PL.REV.DISCOUNT PL.REV.SALES_GOODS").Split(' ');
            // Each listed code, prefixed with "FS.", must exist, allow mapping and be active.
            Assert.All(named, code => Assert.Contains(lines, l => l.LineCode == "FS." + code && l.AllowMapping && l.IsActive));

            List<FinancialTaxonomyLineModel> tree = foundation.GetTaxonomyTree(version.TaxonomyVersionID, "SFP");
            Assert.Equal("FS.SFP.A", tree[0].LineCode);
            // Every line with a parent must come after that parent, so the tree is returned
            // parents first, starting at FS.SFP.A.
            Assert.All(tree.Where(l => l.ParentLineCode != null), l => Assert.True(tree.FindIndex(p => p.LineCode == l.ParentLineCode) < tree.IndexOf(l)));
            Assert.True(foundation.GetPresentationProfiles(version.TaxonomyVersionID).Single().IsDefault);
            Assert.Equal(new[] { "SFP.BALANCE", "SFP.CASH_NOT_NEGATIVE" }, foundation.GetValidationRules(version.TaxonomyVersionID).Select(r => r.RuleCode));
            // An empty version id is rejected rather than returning no lines.
            Assert.Throws<ArgumentException>(() => foundation.GetTaxonomyLines(Guid.Empty));
        }

        /// <summary>
        /// Builds suggestions, applies them, excludes the memo account and activates, then restores
        /// the exclusion, which opens a second draft.
        /// </summary>
        [Fact]
        public void Mapping_SuggestApplyExcludeActivate()
        {
            PostYear(1401);
            Assert.Null(mapping.GetCurrentMappingSet(1401));
            List<FinancialMappingSuggestionModel> suggestions = mapping.BuildSuggestions(1401, "1401/01/01", "1401/12/29");
            Assert.Equal(("FS.SFP.A.CA.CASH", 98), suggestions.Where(s => s.AccCode == "1101").Select(s => (s.LineCode, s.Confidence)).Single());
            Assert.Equal(("FS.PL.REV.SALES_GOODS", 85), suggestions.Where(s => s.AccCode == "6101").Select(s => (s.LineCode, s.Confidence)).Single());
            // No suggestion is made for the memo account 9999 or for the header account 11, which
            // has no postings of its own.
            Assert.DoesNotContain(suggestions, s => s.AccCode == "9999" || s.AccCode == "11");

            // At threshold 90 five suggestions apply; sales, at 85, is left out.
            Assert.Equal(5, mapping.ApplyHighConfidenceSuggestions(1401, "1401/01/01", "1401/12/29", 90));
            // Applying for a single account ignores the threshold, so sales is mapped to its
            // 85-confidence line.
            Assert.Equal("FS.PL.REV.SALES_GOODS", mapping.ApplySuggestionForAccount(1401, "1401/01/01", "1401/12/29", Acc("6101")).LineCode);
            FinancialAccountMappingViewModel sales = mapping.GetAccountOverviewWithSuggestions(1401, "1401/01/01", "1401/12/29").Single(a => a.AccCode == "6101");
            Assert.True(sales.IsMapped && sales.HasMovement);

            FinancialMappingValidationSummaryModel summary = mapping.ValidateMapping(1401, "1401/01/01", "1401/12/29");
            // Seven accounts have movement, the six mapped plus 9999, so one is unmapped and
            // activation is refused.
            Assert.Equal((7, 6, 1, false), (summary.MovementAccounts, summary.MappedMovementAccounts, summary.UnmappedMovementAccounts, summary.CanActivate));
            Assert.StartsWith("تا زمانی که حساب دارای گردش بدون نگاشت", Assert.Throws<InvalidOperationException>(() => mapping.ActivateMapping(1401, "1401/01/01", "1401/12/29", false)).Message);

            mapping.ExcludeAccount(1401, Acc("9999"), "حساب انتظامی");
            mapping.ActivateMapping(1401, "1401/01/01", "1401/12/29", false);
            FinancialMappingSetModel active = mapping.GetCurrentMappingSet(1401);
            // Activation sets the mapping set's status to 1 and locks it.
            Assert.Equal((1, true), (active.StatusCode, active.IsLocked));

            mapping.RestoreExcludedAccount(1401, Acc("9999"));
            FinancialMappingSetModel draft = mapping.GetCurrentMappingSet(1401);
            // Restoring an exclusion on the locked set opens a new draft instead: status 0, SetNo
            // 2, with the active set as its source.
            Assert.Equal((0, 2, active.MappingSetID), (draft.StatusCode, draft.SetNo, draft.SourceMappingSetID.Value));
            // The draft copies the source's six account rules, and 9999 counts as unmapped again.
            Assert.Equal(6, foundation.GetMappingRules(draft.MappingSetID).Count);
            Assert.Equal(1, mapping.ValidateMapping(1401, "1401/01/01", "1401/12/29").UnmappedMovementAccounts);
            // The year's sets are listed newest first.
            Assert.Equal(new[] { 2, 1 }, foundation.GetMappingSets(draft.TaxonomyVersionID).Where(s => s.FinancialYear == 1401).Select(s => s.SetNo));
        }

        [Fact]
        public void Mapping_DescendantsPriorityConflictsAndChecks()
        {
            Post("1402/05/01", ("1101", 100, 0), ("1102", 0, 100));
            FinancialTaxonomyVersionModel version = foundation.GetActiveTaxonomyVersion(1402);
            Guid cash = foundation.GetTaxonomyLines(version.TaxonomyVersionID, "SFP").Single(l => l.LineCode == "FS.SFP.A.CA.CASH").TaxonomyLineID;
            Guid otherRec = foundation.GetTaxonomyLines(version.TaxonomyVersionID, "SFP").Single(l => l.LineCode == "FS.SFP.A.CA.OTHER_REC").TaxonomyLineID;

            // Both parents are mapped with the last argument true. Accounts 1101 and 1102 sit
            // under both "1" and "11", which point to different lines, so both become conflicts
            // and activation is refused.
            mapping.AssignAccount(1402, Acc("1"), otherRec, true);
            mapping.AssignAccount(1402, Acc("11"), cash, true);
            FinancialMappingValidationSummaryModel summary = mapping.ValidateMapping(1402, "1402/01/01", "1402/12/29");
            Assert.Equal((2, false), (summary.ConflictAccounts, summary.CanActivate));
            Assert.StartsWith("تا زمانی که تداخل", Assert.Throws<InvalidOperationException>(() => mapping.ActivateMapping(1402, "1402/01/01", "1402/12/29", false)).Message);

            // After 1102 gets its own mapping and the "1" rule is removed, 1101 takes cash from
            // "11", while 1102's own rule wins over the inherited one, so no conflict remains.
            mapping.AssignAccount(1402, Acc("1102"), otherRec, false);
            mapping.RemoveAccountMapping(1402, Acc("1"));
            List<FinancialAccountMappingViewModel> overview = mapping.GetAccountOverview(1402, "1402/01/01", "1402/12/29");
            Assert.Equal("FS.SFP.A.CA.CASH", overview.Single(a => a.AccCode == "1101").LineCode);
            Assert.Equal("FS.SFP.A.CA.OTHER_REC", overview.Single(a => a.AccCode == "1102").LineCode);
            Assert.True(mapping.ValidateMapping(1402, "1402/01/01", "1402/12/29").CanActivate);

            Guid otherNca = foundation.GetTaxonomyLines(version.TaxonomyVersionID, "SFP").Single(l => l.LineCode == "FS.SFP.A.NCA.OTHER_NCA").TaxonomyLineID;
            // Two legacy formulas are added: SZ1 adds 7701 and 7702 and is linked to other
            // non-current assets; SZ2 uses 7701 alone and is linked to other receivables.
            DbHelper.Execute("INSERT INTO tblSM (TCode, TName, TFormulaEng) VALUES ('SZ1', 'سایر دارایی‌ها', 'C7701+C7702'), ('SZ2', 'سایر دریافتنی‌ها', 'C7701')", null, null, null, "");
            DbHelper.Execute("INSERT INTO tblFinancialLegacyFormulaMap (TaxonomyLineID, LegacyCode) VALUES (@otherNca, 'SZ1'), (@otherRec, 'SZ2')", new { otherNca, otherRec }, null, null, "");
            List<FinancialMappingSuggestionModel> legacy = mapping.BuildSuggestionsForCalculation(1402, "1402/12/29");
            // Account 7702 appears only in SZ1, so it is suggested for that line at confidence 75
            // even though it has no postings.
            Assert.Equal(("FS.SFP.A.NCA.OTHER_NCA", 75), legacy.Where(s => s.AccCode == "7702").Select(s => (s.LineCode, s.Confidence)).Single());
            // Account 7701 appears in both formulas, which are linked to different lines, so its
            // suggestion is flagged as a conflict and applying it throws.
            Assert.True(legacy.Single(s => s.AccCode == "7701").HasConflict);
            Assert.StartsWith("پیشنهاد این حساب دارای تداخل", Assert.Throws<InvalidOperationException>(() => mapping.ApplySuggestionForAccountForCalculation(1402, "1402/12/29", Acc("7701"))).Message);

            FinancialMappingSetModel current = mapping.GetCurrentMappingSet(1402);
            // The comparative set for 1400 is copied from 1402's current set, taking its two
            // rules: "11" to cash and 1102 to other receivables.
            FinancialMappingSetModel comparative = mapping.EnsureComparativeEditableMappingSet(1400, current.MappingSetID, null);
            Assert.Equal((1400, current.MappingSetID), (comparative.FinancialYear, comparative.SourceMappingSetID.Value));
            Assert.Equal(2, foundation.GetMappingRules(comparative.MappingSetID).Count);

            // Year 0 is out of range, and an empty source set, reversed dates or an empty account
            // id are rejected. An account without a suggestion, here 9999, cannot have one
            // applied.
            Assert.Throws<ArgumentOutOfRangeException>(() => mapping.EnsureComparativeEditableMappingSet(0, current.MappingSetID, null));
            Assert.StartsWith("Mapping مبنای سال جاری مشخص نیست.", Assert.Throws<ArgumentException>(() => mapping.EnsureComparativeEditableMappingSet(1400, Guid.Empty, null)).Message);
            Assert.Equal("تاریخ پایان نمی‌تواند قبل از تاریخ شروع باشد.", Assert.Throws<ArgumentException>(() => mapping.GetAccountOverview(1402, "1402/12/01", "1402/01/01")).Message);
            Assert.Throws<ArgumentException>(() => mapping.ApplySuggestionForAccount(1402, "1402/01/01", "1402/12/29", Guid.Empty));
            Assert.StartsWith("برای این حساب پیشنهاد", Assert.Throws<InvalidOperationException>(() => mapping.ApplySuggestionForAccountForCalculation(1402, "1402/12/29", Acc("9999"))).Message);
        }

        /// <summary>
        /// Runs a full-year calculation, then checks the statement totals, the drill-downs, the
        /// presentation lines and the snapshot it creates.
        /// </summary>
        [Fact]
        public void Calculation_StatementsDrilldownValidationPresentationSnapshot()
        {
            MapYear(1403);
            FinancialCalculationResultModel run = calculation.Calculate(1403, "1403/01/01", "1403/12/29");
            // This is the first run for the year, and it has no errors or warnings.
            Assert.Equal((1, 0, 0), (run.RunNo, run.ErrorCount, run.WarningCount));
            List<FinancialStatementLineViewModel> sfp = calculation.GetStatementLines(run.ReportingRunID, "SFP");
            // Cash is 800,000 and total assets 800,000 + 500,000 = 1,300,000. Liabilities plus
            // equity is the 1,000,000 of capital plus 300,000 of current profit, which also equals
            // 1,300,000.
            Assert.Equal((800000m, 1300000m, 1300000m, 300000m), (Amount(sfp, "FS.SFP.A.CA.CASH"), Amount(sfp, "FS.SFP.A"), Amount(sfp, "FS.SFP.LE"), Amount(sfp, "FS.SFP.E.CURRENT_PROFIT")));
            List<FinancialStatementLineViewModel> pl = calculation.GetStatementLines(run.ReportingRunID, "PL");
            Assert.Equal((500000m, 200000m, 300000m), (Amount(pl, "FS.PL.REV"), Amount(pl, "FS.PL.OPEX"), Amount(pl, "FS.PL.NET_PROFIT")));
            Assert.All(calculation.GetValidationResults(run.ReportingRunID), v => Assert.True(v.IsPassed));
            Assert.Equal(run.ReportingRunID, calculation.GetLatestResult(1403, "1403/01/01", "1403/12/29").ReportingRunID);

            Guid cash = sfp.Single(l => l.LineCode == "FS.SFP.A.CA.CASH").TaxonomyLineID;
            // The account drill-down gives the signed balance per account: 1,000,000 in the cash
            // box and −200,000 at the bank.
            Assert.Equal(new[] { ("1101", 1000000m), ("1102", -200000m) }, calculation.GetDrilldown(run.ReportingRunID, cash).Select(d => (d.AccCode, d.Amount)));
            Guid net = pl.Single(l => l.LineCode == "FS.PL.NET_PROFIT").TaxonomyLineID;
            // The formula drill-down shows net profit as operating profit of 300,000 plus a
            // finance result of 0.
            Assert.Equal(new[] { ("FS.PL.OPERATING_PROFIT", 300000m), ("FS.PL.FIN", 0m) }, calculation.GetFormulaDrilldown(run.ReportingRunID, net).Select(d => (d.LineCode, d.SignedAmount)));

            FinancialPresentationProfileModel profile = calculation.GetPresentationProfiles(run.ReportingRunID).Single();
            // With an empty section argument and no comparative run, the result includes the cash
            // line with a null comparative but neither the PPE line nor any profit-and-loss line.
            List<FinancialPresentationLineViewModel> shown = calculation.GetPresentationLines(run.ReportingRunID, null, profile.PresentationProfileID, "");
            Assert.Contains(shown, l => l.LineCode == "FS.SFP.A.CA.CASH" && l.CurrentAmount == 800000 && l.ComparativeAmount == null);
            Assert.DoesNotContain(shown, l => l.LineCode == "FS.SFP.A.NCA.PPE" || l.LineCode.StartsWith("FS.PL."));

            FinancialPresentationSnapshotModel snapshot = calculation.CreatePresentationSnapshot(run.ReportingRunID, null, profile.PresentationProfileID, 9, "صورت‌های مالی ۱۴۰۳");
            // Scale 9 is requested but the snapshot stores scale 1, and it becomes the run's
            // latest snapshot.
            Assert.Equal((snapshot.PresentationSnapshotID, (byte)1), (calculation.GetLatestPresentationSnapshot(run.ReportingRunID).PresentationSnapshotID, snapshot.ScaleCode));
            // The run's stored lines number exactly the SFP and PL statement lines together.
            Assert.Equal((run.ReportingRunID, sfp.Count + pl.Count), (foundation.GetRuns(1403).Single().ReportingRunID, foundation.GetRunLines(run.ReportingRunID).Count));
        }

        /// <summary>
        /// Calculates from the third month to year end, then adds a comparative run for the first
        /// two months and checks the equity matrix and its trace.
        /// </summary>
        [Fact]
        public void Calculation_InterimPeriodComparativeAndEquityChanges()
        {
            MapYear(1404);
            // A 400 capital voucher is posted on the period's first day and marked OperKind 1.
            Sql("UPDATE tblSanad SET OperKind = 1 WHERE GSanadID = @id", new { id = Post("1404/03/01", ("1101", 400, 0), ("5101", 0, 400)) });
            FinancialCalculationResultModel run = calculation.Calculate(1404, "1404/03/01", "1404/12/29");
            List<FinancialStatementLineViewModel> lines = calculation.GetStatementLines(run.ReportingRunID, "PL").Concat(calculation.GetStatementLines(run.ReportingRunID, "SFP")).ToList();
            // The sale falls before the period starts, so revenue is 0 and net profit is the
            // −200,000 of salaries. The balance-sheet current profit is still 300,000, which
            // equals 500,000 − 200,000, so it includes the earlier sale.
            Assert.Equal((0m, -200000m, 300000m, 0), (Amount(lines, "FS.PL.REV"), Amount(lines, "FS.PL.NET_PROFIT"), Amount(lines, "FS.SFP.E.CURRENT_PROFIT"), run.ErrorCount));

            Assert.Equal("ابتدا محاسبه سال جاری را انجام دهید.", Assert.Throws<InvalidOperationException>(() => calculation.CalculateComparative(null, 1404, "1404/01/01", "1404/02/31", null)).Message);
            // The comparative period covers the first two months and holds the 500,000 sale, shown
            // against 0 in the current period.
            FinancialCalculationResultModel previous = calculation.CalculateComparative(run, 1404, "1404/01/01", "1404/02/31", null);
            Guid profile = calculation.GetPresentationProfiles(run.ReportingRunID).Single().PresentationProfileID;
            FinancialPresentationLineViewModel sales = calculation.GetPresentationLines(run.ReportingRunID, previous.ReportingRunID, profile, "PL").Single(l => l.LineCode == "FS.PL.REV.SALES_GOODS");
            Assert.Equal((0m, 500000m), (sales.CurrentAmount, sales.ComparativeAmount.Value));

            FinancialReportingEquityChangesBLL equity = new FinancialReportingEquityChangesBLL();
            List<FinancialEquityChangeRowModel> matrix = equity.GetMatrix(run.ReportingRunID);
            Assert.Equal(new[] { "FS.SOCE.OPENING", "FS.SOCE.OTHER", "FS.SOCE.PROFIT", "FS.SOCE.CLOSING" }, matrix.Select(r => r.RowCode));
            // Opening capital is 1,000,000 + 400 = 1,000,400, which includes the OperKind-1
            // voucher dated on the start day. Opening retained earnings is the 500,000 earned
            // before the period, and the other-changes row is 0.
            Assert.Equal((1000400m, 500000m, 0m), (matrix[0].CapitalAmount, matrix[0].RetainedEarningsAmount, matrix[1].TotalAmount));
            // The profit row carries −200,000, and closing equity is 1,000,400 + 500,000 − 200,000
            // = 1,300,400.
            Assert.Equal((-200000m, 1300400m), (matrix[2].RetainedEarningsAmount, matrix[3].TotalAmount));
            // Tracing the opening row on 5101 lists both capital vouchers: 1,000,000 and 400.
            Assert.Equal(new[] { 1000000m, 400m }, equity.GetTrace(run.ReportingRunID, matrix[0].RowTaxonomyLineID).Where(t => t.AccCode == "5101").Select(t => t.Amount));
            Assert.Equal(new[] { -200000m }, equity.GetTrace(run.ReportingRunID, matrix[2].RowTaxonomyLineID).Select(t => t.Amount));

            // Year 1399 has no active mapping set, so calculation is refused.
            Assert.StartsWith("برای این سال مالی مجموعه نگاشت فعالی", Assert.Throws<InvalidOperationException>(() => calculation.Calculate(1399, "1399/01/01", "1399/12/29")).Message);
            Assert.Throws<ArgumentException>(() => calculation.Calculate(1404, "1404/12/01", "1404/01/01"));
        }

        /// <summary>
        /// Prints statement and equity packages from a snapshot, then inserts a disclosure package
        /// directly and prints its notes.
        /// </summary>
        [Fact]
        public void Print_SnapshotPackagesForStatementsEquityAndNotes()
        {
            MapYear(1405);
            FinancialCalculationResultModel run = calculation.Calculate(1405, "1405/01/01", "1405/12/29");
            Guid profile = calculation.GetPresentationProfiles(run.ReportingRunID).Single().PresentationProfileID;
            // Unlike the 9 in the calculation test, scale 2 is kept as given.
            Guid snapshot = calculation.CreatePresentationSnapshot(run.ReportingRunID, null, profile, 2, "چاپ").PresentationSnapshotID;
            FinancialReportingPrintBLL print = new FinancialReportingPrintBLL();
            Assert.Equal(snapshot, print.GetSnapshots(1405).Single().PresentationSnapshotID);

            FinancialPresentationPrintPackageModel package = print.GetPackage(snapshot, "SFP");
            Assert.Equal((2, 1405), (package.Snapshot.ScaleCode, package.Snapshot.FinancialYear));
            Assert.Contains(package.Lines, l => l.LineCode == "FS.SFP.A" && l.CurrentAmount == 1300000);
            // Closing equity for the full year is 1,000,000 + 300,000 = 1,300,000.
            Assert.Equal(1300000m, print.GetPackage(snapshot, "SOCE").CurrentEquityRows.Single(r => r.RowCode == "FS.SOCE.CLOSING").TotalAmount);
            // No disclosure package exists for the run yet, so the note and inventory packages are
            // refused.
            Assert.StartsWith("یادداشت انتخاب", Assert.Throws<InvalidOperationException>(() => print.GetPackage(snapshot, "DISC:NOTE.CASH")).Message);
            Assert.StartsWith("تصویر Snapshot یادداشت موجودی", Assert.Throws<InvalidOperationException>(() => print.GetPackage(snapshot, "INVENTORY")).Message);

            Guid package1 = Guid.NewGuid(), cashNote = Guid.NewGuid(), inventoryNote = Guid.NewGuid();
            // The package and two notes are inserted directly: cash with an empty narrative and
            // status 0, and inventory with narrative text and status 10.
            DbHelper.Execute("INSERT INTO tblFinancialDisclosurePackage (DisclosurePackageID, ReportingRunID, ComparativeRunID, PresentationProfileID, CreatedAt) VALUES (@package1, @ReportingRunID, NULL, @profile, @now)", new { package1, run.ReportingRunID, profile, now = DateTime.Now }, null, null, "");
            DbHelper.Execute("INSERT INTO tblFinancialDisclosureNote (DisclosurePackageNoteID, DisclosurePackageID, DisclosureCode, NoteNo, TitleFa, NarrativeText, ContentStatusCode) VALUES (@cashNote, @package1, 'NOTE.CASH', 5, 'موجودی نقد', '', 0), (@inventoryNote, @package1, 'NOTE.INVENTORY', 6, 'موجودی کالا', 'روش FIFO', 10)",
                new { package1, cashNote, inventoryNote }, null, null, "");
            // Only the inventory note gets a stored schedule row; the cash note gets none.
            DbHelper.Execute("INSERT INTO tblFinancialDisclosureScheduleRow (DisclosurePackageNoteID, SortOrder, RowTitleFa, CurrentAmount, ComparativeAmount) VALUES (@inventoryNote, 1, 'کالای ساخته‌شده', 0, NULL)", new { inventoryNote }, null, null, "");

            // Both inserted notes are printable, listed in note-number order.
            Assert.Equal(new[] { "NOTE.CASH", "NOTE.INVENTORY" }, print.GetPrintableDisclosureNotes(snapshot).Select(n => n.DisclosureCode));
            package = print.GetPackage(snapshot, "DISC:NOTE.CASH");
            // The empty narrative gives HasNarrative false, yet the cash package still has one
            // schedule row carrying the run's cash of 800,000.
            Assert.Equal((false, "موجودی نقد", 800000m), (package.DisclosureNote.HasNarrative, package.DisclosureScheduleRows.Single().RowTitleFa, package.DisclosureScheduleRows.Single().CurrentAmount));
            package = print.GetPackage(snapshot, "INVENTORY");
            // The inventory package shows the inserted narrative and schedule row.
            Assert.Equal(("روش FIFO", "کالای ساخته‌شده"), (package.DisclosureNote.NarrativeText, package.InventoryRows.Single().RowTitleFa));
            // An empty snapshot id and year 0 are both rejected.
            Assert.Throws<ArgumentException>(() => print.GetPackage(Guid.Empty, "SFP"));
            Assert.Throws<ArgumentException>(() => print.GetSnapshots(0));
        }
    }
}
