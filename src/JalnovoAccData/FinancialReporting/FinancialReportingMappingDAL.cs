/*
 * Read side of account mapping. It looks up assignments, sets and rules, and loads every account
 * of tblCoding with its debit and credit totals for a date window built from PeriodRows. For the
 * overview, each account is resolved against one set's rules and is marked excluded, mapped to one
 * line, in conflict, or left unmapped. The tree query adds up those totals for every account over
 * all codes that start with its code. Other queries list the legacy formula links and count rules
 * of types above 2.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    public static class FinancialReportingMappingDAL
    {
        // Voucher rows of a financial year between @fromDate and @toDate (both as Shamsi text).
        internal const string PeriodRows = @"tblSanadrad r JOIN tblSanad s ON s.GSanadID = r.GSanadID
            WHERE s.IsDeleted = 0 AND s.FinancialYear = @financialYear AND s.SanadDate >= @fromDate AND s.SanadDate <= @toDate";

        public static FinancialMappingAssignmentModel SelectAssignment(int financialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The command side keeps at most one assignment row per year, so this is the year's
            // current set or null.
            return DbHelper.SelectOne<FinancialMappingAssignmentModel>("SELECT * FROM tblFinancialMappingAssignment WHERE FinancialYear = @financialYear",
                new { financialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static FinancialMappingSetModel SelectMappingSet(Guid mappingSetID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<FinancialMappingSetModel>("SELECT * FROM tblFinancialMappingSet WHERE MappingSetID = @mappingSetID",
                new { mappingSetID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialMappingSetModel> SelectMappingSets(Guid taxonomyVersionID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Newest year first and, within a year, the highest SetNo first.
            return DbHelper.Select<FinancialMappingSetModel>("SELECT * FROM tblFinancialMappingSet WHERE TaxonomyVersionID = @taxonomyVersionID ORDER BY FinancialYear DESC, SetNo DESC",
                new { taxonomyVersionID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialMappingRuleModel> SelectRules(Guid mappingSetID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The LEFT JOINs keep rules whose account or line row is missing, with null codes.
            // Resolve skips such rules for descendant matching. SQL Server sorts the null AccCode
            // rows first.
            return DbHelper.Select<FinancialMappingRuleModel>(
                @"SELECT m.*, a.AccCode, a.AccName, l.LineCode FROM tblFinancialMappingRule m
                  LEFT JOIN tblCoding a ON a.GAccID = m.GAccID LEFT JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = m.TaxonomyLineID
                  WHERE m.MappingSetID = @mappingSetID ORDER BY a.AccCode, m.Priority",
                new { mappingSetID }, SqlCon, SqlTran, DatabaseName);
        }

        // Rule types: 1 account to line, 2 exclusion; other types are complex rules kept outside the simple mapping.
        public static int SelectComplexRuleCount(Guid mappingSetID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Counts only the types that SaveSimpleAccountMappings and ExcludeAccount never write
            // or delete.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblFinancialMappingRule WHERE MappingSetID = @mappingSetID AND RuleTypeCode > 2",
                new { mappingSetID }, SqlCon, SqlTran, DatabaseName));
        }

        public static List<FinancialLegacyFormulaModel> SelectLegacyFormulaMappings(Guid taxonomyVersionID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Inner joins drop links whose line or tblSM code does not exist. The order follows
            // the taxonomy line SortOrder.
            return DbHelper.Select<FinancialLegacyFormulaModel>(
                @"SELECT l.TaxonomyLineID, l.LineCode, l.TitleFa AS LineTitleFa, m.LegacyCode, sm.TFormulaEng AS FormulaEng
                  FROM tblFinancialLegacyFormulaMap m JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = m.TaxonomyLineID
                  JOIN tblSM sm ON sm.TCode = m.LegacyCode WHERE l.TaxonomyVersionID = @taxonomyVersionID ORDER BY l.SortOrder",
                new { taxonomyVersionID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialAccountMappingViewModel> SelectAccountMappingOverview(Guid? mappingSetID, int financialYear, string fromDate, string toDate, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Lists every account, including those with no voucher rows in the window.
            List<FinancialAccountMappingViewModel> accounts = SelectAccountsWithMovement(financialYear, fromDate, toDate, SqlCon, SqlTran, DatabaseName);
            // Without a set there are no rules, so every account stays unmapped and not excluded.
            List<FinancialMappingRuleModel> rules = mappingSetID.HasValue ? SelectRules(mappingSetID.Value, SqlCon, SqlTran, DatabaseName) : new List<FinancialMappingRuleModel>();
            // The lines come from the set's taxonomy version. A null mappingSetID never equals a
            // row, so the list is then empty and the line codes stay null.
            List<FinancialTaxonomyLineModel> lines = DbHelper.Select<FinancialTaxonomyLineModel>(
                "SELECT l.* FROM tblFinancialTaxonomyLine l JOIN tblFinancialMappingSet m ON m.TaxonomyVersionID = l.TaxonomyVersionID WHERE m.MappingSetID = @mappingSetID",
                new { mappingSetID }, SqlCon, SqlTran, DatabaseName);
            // Each account scans all rules, so the cost grows with accounts times rules.
            foreach (FinancialAccountMappingViewModel account in accounts)
                Resolve(account, rules, lines);
            return accounts;
        }

        // Movement from the start of the year up to the period end, as the calculation sums it.
        public static List<FinancialAccountMappingViewModel> SelectAccountMappingOverviewForCalculation(Guid? mappingSetID, int financialYear, string periodEnd, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The empty fromDate takes the window from the first date of the year.
            return SelectAccountMappingOverview(mappingSetID, financialYear, "", periodEnd, SqlCon, SqlTran, DatabaseName);
        }

        // Each account with the movement of its own rows and of the accounts below it (by code).
        public static List<FinancialAccountTreeItemModel> SelectAccountTreeWithMovement(int financialYear, string fromDate, string toDate, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every account is loaded in code order, not only those with movement; ParentAccCode
            // comes from GParentID.
            List<FinancialAccountTreeItemModel> tree = DbHelper.Select<FinancialAccountTreeItemModel>(
                "SELECT a.GAccID, a.AccCode, a.AccName, a.AccLevel, p.AccCode AS ParentAccCode FROM tblCoding a LEFT JOIN tblCoding p ON p.GAccID = a.GParentID ORDER BY a.AccCode",
                null, SqlCon, SqlTran, DatabaseName);
            List<FinancialAccountMappingViewModel> accounts = SelectAccountsWithMovement(financialYear, fromDate, toDate, SqlCon, SqlTran, DatabaseName);
            foreach (FinancialAccountTreeItemModel item in tree)
            {
                // The prefix test includes the account itself. For example, item "11" sums "11",
                // "1101" and "110105", and also "110" if such a code exists.
                List<FinancialAccountMappingViewModel> below = accounts.Where(a => a.AccCode.StartsWith(item.AccCode, StringComparison.Ordinal)).ToList();
                item.Debit = below.Sum(a => a.Debit);
                item.Credit = below.Sum(a => a.Credit);
                // A positive balance means debit exceeds credit.
                item.Balance = item.Debit - item.Credit;
                item.HasMovement = below.Any(a => a.HasMovement);
            }
            return tree;
        }

        private static List<FinancialAccountMappingViewModel> SelectAccountsWithMovement(int financialYear, string fromDate, string toDate, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // The LEFT JOIN gives accounts without rows zero totals and HasMovement 0. HasMovement
            // is 1 whenever a row exists, even if its sums are zero.
            return DbHelper.Select<FinancialAccountMappingViewModel>(
                @"SELECT a.GAccID, a.AccCode, a.AccName, COALESCE(v.Debit, 0) AS Debit, COALESCE(v.Credit, 0) AS Credit,
                    CASE WHEN v.GAccID IS NULL THEN 0 ELSE 1 END AS HasMovement
                  FROM tblCoding a LEFT JOIN (SELECT r.GAccID, SUM(r.Debit) AS Debit, SUM(r.Credit) AS Credit FROM " + PeriodRows + @" GROUP BY r.GAccID) v
                  ON v.GAccID = a.GAccID ORDER BY a.AccCode",
                new { financialYear, fromDate, toDate }, SqlCon, SqlTran, DatabaseName);
        }

        private static bool IsAncestor(string ancestorCode, string accCode)
        {
            // Strict prefix: "11" is an ancestor of "1101" but not of "11" itself.
            return accCode.Length > ancestorCode.Length && accCode.StartsWith(ancestorCode, StringComparison.Ordinal);
        }

        // An exclusion of the account wins; otherwise the rules with the lowest priority value among the account's own
        // rule and its ancestors' include-descendants rules decide, and rules there pointing to different lines conflict.
        private static void Resolve(FinancialAccountMappingViewModel account, List<FinancialMappingRuleModel> rules, List<FinancialTaxonomyLineModel> lines)
        {
            // Only the account's own exclusion counts; an excluded ancestor does not exclude its
            // descendants.
            account.IsExcluded = rules.Any(r => r.RuleTypeCode == 2 && r.GAccID == account.GAccID);
            if (account.IsExcluded)
                return;
            // An own type 1 rule matches whether or not IncludeDescendants is set; an ancestor's
            // rule matches only with it set.
            List<FinancialMappingRuleModel> matches = rules.Where(r => r.RuleTypeCode == 1 && (r.GAccID == account.GAccID
                || (r.IncludeDescendants && r.AccCode != null && IsAncestor(r.AccCode, account.AccCode)))).ToList();
            if (matches.Count == 0)
                return;
            // The lowest value wins. For example, an own rule at priority 5 to line A and an
            // ancestor rule at priority 1 to line B map the account to B.
            int priority = matches.Min(r => r.Priority);
            // Rules at the winning priority that point to the same line collapse to one target, so
            // they do not conflict. A rule with no line counts as its own target.
            List<Guid?> targets = matches.Where(r => r.Priority == priority).Select(r => r.TaxonomyLineID).Distinct().ToList();
            account.HasConflict = targets.Count > 1;
            // In a conflict the account stays unmapped and its TaxonomyLineID is not set.
            account.IsMapped = !account.HasConflict;
            if (account.IsMapped)
            {
                // If the line is not among the set's lines, the id is still set but LineCode and
                // LineTitleFa stay null.
                FinancialTaxonomyLineModel line = lines.FirstOrDefault(l => l.TaxonomyLineID == targets[0]);
                account.TaxonomyLineID = targets[0];
                account.LineCode = line == null ? null : line.LineCode;
                account.LineTitleFa = line == null ? null : line.TitleFa;
            }
        }
    }
}
