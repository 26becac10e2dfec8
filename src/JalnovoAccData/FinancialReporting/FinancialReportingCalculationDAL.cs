/*
 * Computes a reporting run for a year and period, and serves the reads built on it. CalculateCore
 * works inside one transaction. It copies the voucher rows of each mapped account into run source
 * rows and groups them into per-line debit and credit sums. It then evaluates each line of type 3
 * or lower through the recursive Evaluate and Parts pair, and scores the active validation rules
 * against the cached amounts. The run header is written last, with its error and warning counts.
 * The other public methods read a run back: the latest one for a period, its statement and
 * presentation lines, a line's source rows or formula parts, and presentation profiles and
 * snapshots.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    public static class FinancialReportingCalculationDAL
    {
        // Sums the voucher rows of the accounts mapped by the year's active set into the lines (balance-sheet lines from
        // the start of the year, the others within the period; the year's profit so far also into the equity line of the
        // current year's profit), evaluates totals, formulas and validation rules, and keeps it all as a run.
        public static FinancialCalculationResultModel CalculateCore(int financialYear, string periodStart, string periodEnd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every insert shares one transaction, so a failure anywhere, including a missing
            // active mapping set, leaves no partial run behind. When the caller passes a
            // connection, the caller decides on commit.
            return FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                // Only an active set (StatusCode 1) is used; without one the method throws before
                // anything is written.
                FinancialMappingSetModel set = DbHelper.SelectOne<FinancialMappingSetModel>("SELECT * FROM tblFinancialMappingSet WHERE FinancialYear = @financialYear AND StatusCode = 1",
                    new { financialYear }, con, tran, DatabaseName);
                if (set == null)
                    throw new InvalidOperationException("برای این سال مالی مجموعه نگاشت فعالی وجود ندارد.");
                // RunNo is the year's highest RunNo plus one: if runs 1 to 3 exist, this one is 4.
                // The count covers every period of the year, not each period separately.
                FinancialCalculationResultModel run = new FinancialCalculationResultModel
                {
                    ReportingRunID = Guid.NewGuid(),
                    FinancialYear = financialYear,
                    PeriodStart = periodStart,
                    PeriodEnd = periodEnd,
                    RunNo = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(RunNo), 0) + 1 FROM tblFinancialReportingRun WHERE FinancialYear = @financialYear", new { financialYear }, con, tran, DatabaseName)),
                    MappingSetID = set.MappingSetID,
                    TaxonomyVersionID = set.TaxonomyVersionID,
                    CreatedAt = DateTime.Now
                };
                List<FinancialTaxonomyLineModel> lines = FinancialReportingTaxonomyDAL.SelectLines(set.TaxonomyVersionID, "", true, con, tran, DatabaseName);
                // Copies one account's matching voucher rows into the run's source table under one
                // line, so the line's sums and its later drill-down come from the same stored
                // rows.
                Action<Guid, Guid, string> addSources = (taxonomyLineID, gAccID, fromDate) => DbHelper.Execute(
                    @"INSERT INTO tblFinancialReportingRunSource (ReportingRunID, TaxonomyLineID, SanadradId, GSanadID, GAccID, SanadDate, Debit, Credit)
                      SELECT @reportingRunID, @taxonomyLineID, r.SanadradId, r.GSanadID, r.GAccID, s.SanadDate, r.Debit, r.Credit FROM " + FinancialReportingMappingDAL.PeriodRows + " AND r.GAccID = @gAccID",
                    new { reportingRunID = run.ReportingRunID, taxonomyLineID, gAccID, financialYear, fromDate, toDate = periodEnd }, con, tran, DatabaseName);
                // The current-profit line is optional; when the taxonomy lacks it, profit-and-loss
                // rows go only to their own lines.
                FinancialTaxonomyLineModel profitLine = lines.FirstOrDefault(l => l.LineCode == "FS.SFP.E.CURRENT_PROFIT");
                foreach (FinancialAccountMappingViewModel account in FinancialReportingMappingDAL.SelectAccountMappingOverviewForCalculation(set.MappingSetID, financialYear, periodEnd, con, tran, DatabaseName))
                {
                    FinancialTaxonomyLineModel line = lines.FirstOrDefault(l => l.TaxonomyLineID == account.TaxonomyLineID);
                    // An account that is unmapped, or that points to a line outside the loaded
                    // lines, contributes nothing.
                    if (!account.IsMapped || line == null)
                        continue;
                    addSources(line.TaxonomyLineID, account.GAccID, line.StatementCode == "SFP" ? "" : periodStart);
                    // A profit-and-loss account is copied a second time under the profit line, as
                    // separate source rows, so its rows count both in the income statement and in
                    // the equity line.
                    if (line.StatementCode == "PL" && profitLine != null)
                        addSources(profitLine.TaxonomyLineID, account.GAccID, "");
                }
                // There is one sum row per line that received sources; lines with none are absent
                // here and get zero below. GROUP BY makes the keys unique, so ToDictionary never
                // meets a duplicate.
                Dictionary<Guid, FinancialReportingRunLineModel> sums = DbHelper.Select<FinancialReportingRunLineModel>(
                    "SELECT TaxonomyLineID, SUM(Debit) AS Debit, SUM(Credit) AS Credit FROM tblFinancialReportingRunSource WHERE ReportingRunID = @ReportingRunID GROUP BY TaxonomyLineID",
                    run, con, tran, DatabaseName).ToDictionary(s => s.TaxonomyLineID);
                List<FormulaPart> formulas = SelectFormulas(set.TaxonomyVersionID, con, tran, DatabaseName);
                // Caches each evaluated line's amount by LineCode. Evaluate fills it recursively,
                // and the validation rules read from it afterwards.
                Dictionary<string, decimal> amounts = new Dictionary<string, decimal>();
                // Only lines of type 3 or lower are stored as run lines. A line of another type
                // gets an amount only when a stored line reaches it as a component.
                foreach (FinancialTaxonomyLineModel line in lines.Where(l => l.LineTypeCode <= 3))
                {
                    FinancialReportingRunLineModel sum;
                    sums.TryGetValue(line.TaxonomyLineID, out sum);
                    // Debit and Credit stay the raw sums, while Amount is the signed value from
                    // Evaluate. A total or formula line with no sources of its own stores 0 and 0
                    // but still holds its computed Amount.
                    DbHelper.Execute("INSERT INTO tblFinancialReportingRunLine (ReportingRunID, TaxonomyLineID, Debit, Credit, Amount) VALUES (@ReportingRunID, @TaxonomyLineID, @Debit, @Credit, @Amount)",
                        new { run.ReportingRunID, line.TaxonomyLineID, Debit = sum == null ? 0 : sum.Debit, Credit = sum == null ? 0 : sum.Credit, Amount = Evaluate(line, lines, formulas, sums, amounts) },
                        con, tran, DatabaseName);
                }
                // Inactive rules are skipped and leave no result row.
                foreach (FinancialValidationRuleModel rule in FinancialReportingRunDAL.SelectValidationRules(set.TaxonomyVersionID, con, tran, DatabaseName).Where(r => r.IsActive))
                {
                    // A missing or unknown line code counts as 0 on either side.
                    decimal left = AmountOf(rule.LeftLineCode, amounts), right = AmountOf(rule.RightLineCode, amounts), difference = left - right;
                    // Worked: left 1000, right 1003 and tolerance 5 give a difference of -3. '>='
                    // passes since -3 >= -5, and any other operator passes since 3 <= 5. With
                    // tolerance 2, both fail.
                    bool isPassed = rule.OperatorCode == ">=" ? difference >= -rule.ToleranceAmount : Math.Abs(difference) <= rule.ToleranceAmount;
                    // A failed rule of severity 1 counts as an error; a failed rule of any other
                    // severity counts as a warning; passed rules count as neither.
                    if (!isPassed && rule.SeverityCode == 1)
                        run.ErrorCount++;
                    else if (!isPassed)
                        run.WarningCount++;
                    DbHelper.Execute(@"INSERT INTO tblFinancialValidationResult (ReportingRunID, ValidationRuleID, LeftAmount, RightAmount, DifferenceAmount, IsPassed)
                        VALUES (@ReportingRunID, @ValidationRuleID, @left, @right, @difference, @isPassed)", new { run.ReportingRunID, rule.ValidationRuleID, left, right, difference, isPassed }, con, tran, DatabaseName);
                }
                // The header goes in last because ErrorCount and WarningCount are only known once
                // the rules have been scored.
                DbHelper.Execute(@"INSERT INTO tblFinancialReportingRun (ReportingRunID, FinancialYear, PeriodStart, PeriodEnd, RunNo, MappingSetID, TaxonomyVersionID, ErrorCount, WarningCount, CreatedAt)
                    VALUES (@ReportingRunID, @FinancialYear, @PeriodStart, @PeriodEnd, @RunNo, @MappingSetID, @TaxonomyVersionID, @ErrorCount, @WarningCount, @CreatedAt)", run, con, tran, DatabaseName);
                return run;
            });
        }

        /// <summary>
        /// Period bounds are matched as exact strings, and the query orders runs by RunNo
        /// descending, so the newest run of exactly that period comes first.
        /// </summary>
        public static FinancialCalculationResultModel SelectLatestResult(int financialYear, string periodStart, string periodEnd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FinancialCalculationResultModel>(
                "SELECT * FROM tblFinancialReportingRun WHERE FinancialYear = @financialYear AND PeriodStart = @periodStart AND PeriodEnd = @periodEnd ORDER BY RunNo DESC",
                new { financialYear, periodStart, periodEnd }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialStatementLineViewModel> SelectStatementLines(Guid reportingRunID, string statementCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return FinancialReportingRunDAL.SelectLines<FinancialStatementLineViewModel>(reportingRunID, statementCode, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialRunSourceDetailModel> SelectDrilldown(Guid reportingRunID, Guid taxonomyLineID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Amount is put on the line's balance side by the same rule Evaluate uses: a
            // credit-side line (sign -1) with a 200 credit row shows (0 - 200) * -1 = 200. The
            // LEFT JOINs keep a source row even when its voucher, voucher row or account has no
            // matching row.
            return DbHelper.Select<FinancialRunSourceDetailModel>(
                @"SELECT s.GSanadID, d.SanadNo, s.SanadDate, s.GAccID, a.AccCode, a.AccName, r.Description, s.Debit, s.Credit, (s.Debit - s.Credit) * l.BalanceSign AS Amount
                  FROM tblFinancialReportingRunSource s JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = s.TaxonomyLineID
                  LEFT JOIN tblSanad d ON d.GSanadID = s.GSanadID LEFT JOIN tblSanadrad r ON r.SanadradId = s.SanadradId LEFT JOIN tblCoding a ON a.GAccID = s.GAccID
                  WHERE s.ReportingRunID = @reportingRunID AND s.TaxonomyLineID = @taxonomyLineID ORDER BY s.SanadDate, d.SanadNo",
                new { reportingRunID, taxonomyLineID }, SqlCon, SqlTran, DatabaseName);
        }

        // The parts of a total (its children, in its own sign) or of a formula line, with their amounts in the run.
        public static List<FinancialFormulaDrilldownItemModel> SelectFormulaDrilldown(Guid reportingRunID, Guid ownerTaxonomyLineID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Stored run lines supply the amounts. The owner's parts and signs come from the
            // taxonomy version recorded on the run header.
            List<FinancialStatementLineViewModel> runLines = SelectStatementLines(reportingRunID, "", SqlCon, SqlTran, DatabaseName);
            FinancialStatementLineViewModel owner = runLines.FirstOrDefault(l => l.TaxonomyLineID == ownerTaxonomyLineID);
            // An owner line that is not in the run gives an empty list rather than an error.
            if (owner == null)
                return new List<FinancialFormulaDrilldownItemModel>();
            Guid versionID = (Guid)DbHelper.ConvertTo(DbHelper.Scalar("SELECT TaxonomyVersionID FROM tblFinancialReportingRun WHERE ReportingRunID = @reportingRunID", new { reportingRunID }, SqlCon, SqlTran, DatabaseName), typeof(Guid));
            List<FinancialTaxonomyLineModel> lines = FinancialReportingTaxonomyDAL.SelectLines(versionID, "", true, SqlCon, SqlTran, DatabaseName);
            List<FinancialFormulaDrilldownItemModel> items = new List<FinancialFormulaDrilldownItemModel>();
            foreach (FormulaPart part in Parts(lines.First(l => l.LineCode == owner.LineCode), lines, SelectFormulas(versionID, SqlCon, SqlTran, DatabaseName)))
            {
                // Components are matched by LineCode, and a component with no stored run line is
                // left out.
                FinancialStatementLineViewModel component = runLines.FirstOrDefault(l => l.LineCode == part.ComponentLineCode);
                if (component == null)
                    continue;
                // SignedAmount is the component's share of the owner: sign -1 and amount 250 give
                // -250. When every component is present, the items add up to the owner's Amount.
                items.Add(new FinancialFormulaDrilldownItemModel
                {
                    TaxonomyLineID = component.TaxonomyLineID,
                    LineCode = component.LineCode,
                    TitleFa = component.TitleFa,
                    Sign = part.Sign,
                    Amount = component.Amount,
                    SignedAmount = part.Sign * component.Amount
                });
            }
            return items;
        }

        public static List<FinancialPresentationProfileModel> SelectPresentationProfiles(Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Lists only active profiles of the run's taxonomy version, the default first and then
            // by ProfileCode.
            return DbHelper.Select<FinancialPresentationProfileModel>(
                @"SELECT p.* FROM tblFinancialPresentationProfile p JOIN tblFinancialReportingRun r ON r.TaxonomyVersionID = p.TaxonomyVersionID
                  WHERE r.ReportingRunID = @reportingRunID AND p.IsActive = 1 ORDER BY p.IsDefault DESC, p.ProfileCode",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        // The run's lines of the statement down to the profile's level, with the comparative run's amount of the same line code;
        // account lines that are zero in both are left out unless the profile shows zero lines.
        public static List<FinancialPresentationLineViewModel> SelectPresentationLines(Guid reportingRunID, Guid? comparativeRunID, Guid presentationProfileID, string statementCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An unknown profile gives an empty list.
            FinancialPresentationProfileModel profile = DbHelper.SelectOne<FinancialPresentationProfileModel>("SELECT * FROM tblFinancialPresentationProfile WHERE PresentationProfileID = @presentationProfileID",
                new { presentationProfileID }, SqlCon, SqlTran, DatabaseName);
            if (profile == null)
                return new List<FinancialPresentationLineViewModel>();
            // Comparative lines are loaded once and matched by LineCode, since each run records
            // its own taxonomy version and the line IDs can differ between them.
            List<FinancialStatementLineViewModel> comparative = comparativeRunID.HasValue ? SelectStatementLines(comparativeRunID.Value, statementCode, SqlCon, SqlTran, DatabaseName) : null;
            List<FinancialPresentationLineViewModel> result = new List<FinancialPresentationLineViewModel>();
            foreach (FinancialStatementLineViewModel line in SelectStatementLines(reportingRunID, statementCode, SqlCon, SqlTran, DatabaseName))
            {
                FinancialStatementLineViewModel previous = comparative == null ? null : comparative.FirstOrDefault(c => c.LineCode == line.LineCode);
                // null when no comparative run is given, and 0 when the comparative run lacks the
                // line, so the two cases stay apart in display.
                decimal? comparativeAmount = comparative == null ? (decimal?)null : previous == null ? 0 : previous.Amount;
                int level = FinancialReportingTaxonomyDAL.LineLevel(line.LineCode);
                // Worked: with MaxLineLevel 2, a level-3 line is dropped whatever its amount. With
                // ShowZeroLines off, an account line (type 1) that is 0 now and null or 0 before
                // is dropped, while a zero total or formula line stays.
                if (level > profile.MaxLineLevel || (!profile.ShowZeroLines && line.LineTypeCode == 1 && line.Amount == 0 && (comparativeAmount ?? 0) == 0))
                    continue;
                result.Add(new FinancialPresentationLineViewModel
                {
                    TaxonomyLineID = line.TaxonomyLineID,
                    LineCode = line.LineCode,
                    TitleFa = line.TitleFa,
                    LineTypeCode = line.LineTypeCode,
                    LineLevel = level,
                    SortOrder = line.SortOrder,
                    DisclosureCode = line.DisclosureCode,
                    CurrentAmount = line.Amount,
                    ComparativeAmount = comparativeAmount
                });
            }
            return result;
        }

        public static FinancialPresentationSnapshotModel CreatePresentationSnapshot(Guid reportingRunID, Guid? comparativeRunID, Guid presentationProfileID, byte scaleCode, string snapshotTitleFa, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Saves only the choice of runs, profile, scale and title; no presentation line is
            // written here.
            FinancialPresentationSnapshotModel snapshot = new FinancialPresentationSnapshotModel
            {
                PresentationSnapshotID = Guid.NewGuid(),
                ReportingRunID = reportingRunID,
                ComparativeRunID = comparativeRunID,
                PresentationProfileID = presentationProfileID,
                ScaleCode = scaleCode,
                SnapshotTitleFa = snapshotTitleFa,
                CreatedAt = DateTime.Now
            };
            DbHelper.Execute(@"INSERT INTO tblFinancialPresentationSnapshot (PresentationSnapshotID, ReportingRunID, ComparativeRunID, PresentationProfileID, ScaleCode, SnapshotTitleFa, CreatedAt)
                VALUES (@PresentationSnapshotID, @ReportingRunID, @ComparativeRunID, @PresentationProfileID, @ScaleCode, @SnapshotTitleFa, @CreatedAt)", snapshot, SqlCon, SqlTran, DatabaseName);
            return snapshot;
        }

        public static FinancialPresentationSnapshotModel SelectLatestPresentationSnapshot(Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The newest snapshot by CreatedAt comes first.
            return DbHelper.SelectOne<FinancialPresentationSnapshotModel>("SELECT * FROM tblFinancialPresentationSnapshot WHERE ReportingRunID = @reportingRunID ORDER BY CreatedAt DESC",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        private static List<FormulaPart> SelectFormulas(Guid taxonomyVersionID, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // SortOrder fixes the order of formula parts, and with it the order of formula
            // drill-down items.
            return DbHelper.Select<FormulaPart>("SELECT OwnerLineCode, ComponentLineCode, Sign FROM tblFinancialTaxonomyFormula WHERE TaxonomyVersionID = @taxonomyVersionID ORDER BY SortOrder",
                new { taxonomyVersionID }, SqlCon, SqlTran, DatabaseName);
        }

        // A total adds its children turned into its own balance side; a formula adds its components with their signs.
        private static List<FormulaPart> Parts(FinancialTaxonomyLineModel line, List<FinancialTaxonomyLineModel> lines, List<FormulaPart> formulas)
        {
            // Worked: a credit-side total (sign -1) with a debit-side child (sign 1) gets part
            // sign -1, so a child amount of 400 lowers the total by 400. A child on the same side
            // as the total gets sign 1.
            if (line.LineTypeCode == 2)
                return lines.Where(c => c.ParentLineCode == line.LineCode)
                    .Select(c => new FormulaPart { OwnerLineCode = line.LineCode, ComponentLineCode = c.LineCode, Sign = c.BalanceSign * line.BalanceSign }).ToList();
            // Every other type uses its stored formula rows; a line with none has no parts and
            // evaluates to 0.
            return formulas.Where(f => f.OwnerLineCode == line.LineCode).ToList();
        }

        private static decimal Evaluate(FinancialTaxonomyLineModel line, List<FinancialTaxonomyLineModel> lines, List<FormulaPart> formulas, Dictionary<Guid, FinancialReportingRunLineModel> sums, Dictionary<string, decimal> amounts)
        {
            decimal amount;
            // A cached line returns at once, so a component shared by several owners is computed
            // only once per run.
            if (amounts.TryGetValue(line.LineCode, out amount))
                return amount;
            FinancialReportingRunLineModel sum;
            if (line.LineTypeCode == 1)
                amount = sums.TryGetValue(line.TaxonomyLineID, out sum) ? (sum.Debit - sum.Credit) * line.BalanceSign : 0;
            else
                foreach (FormulaPart part in Parts(line, lines, formulas))
                {
                    FinancialTaxonomyLineModel component = lines.FirstOrDefault(l => l.LineCode == part.ComponentLineCode);
                    // A component code with no line in the version is skipped instead of failing.
                    if (component != null)
                        amount += part.Sign * Evaluate(component, lines, formulas, sums, amounts);
                }
            // The line is cached only after all of its parts have been summed.
            amounts[line.LineCode] = amount;
            return amount;
        }

        private static decimal AmountOf(string lineCode, Dictionary<string, decimal> amounts)
        {
            decimal amount;
            // A null or unknown code reads as 0, so a rule on a missing line compares against
            // zero.
            return lineCode != null && amounts.TryGetValue(lineCode, out amount) ? amount : 0;
        }

        /// <summary>
        /// One signed component of an owner line, read from the formula rows or built by Parts for
        /// a total's child.
        /// </summary>
        private class FormulaPart
        {
            public string OwnerLineCode { get; set; }
            public string ComponentLineCode { get; set; }
            public int Sign { get; set; }
        }
    }
}
