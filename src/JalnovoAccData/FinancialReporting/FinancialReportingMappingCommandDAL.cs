/*
 * Reads and edits the rule sets that map accounts to taxonomy lines for a financial year. The two
 * Ensure methods find the year's set through tblFinancialMappingAssignment. They reuse that set if
 * it is an editable draft of the requested taxonomy version; otherwise they create a new draft,
 * copy a source set's rules into it and point the assignment at it. The rule-writing methods
 * replace an account's type 1 (line mapping) and type 2 (exclusion) rules in a given set and do
 * not check its status or lock themselves, so the set id should come from an Ensure call.
 * Multi-statement steps run inside FinancialReportingDb.InTransaction and use the connection and
 * transaction it passes in.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    public static class FinancialReportingMappingCommandDAL
    {
        // The year's assigned set while it is an unlocked draft of the version; else a new draft copied from it.
        public static FinancialMappingSetModel EnsureEditableMappingSet(int financialYear, Guid taxonomyVersionID, Guid? presentationProfileID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The lookup and the draft creation share one connection and transaction, so the
            // assignment update in CreateDraft and the read before it happen together.
            return FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                FinancialMappingSetModel current = CurrentSet(financialYear, con, tran, DatabaseName);
                // Status 0 with IsLocked 0 is what CreateDraft writes. An activated set (status 1,
                // locked) or a set of another taxonomy version is never reused, so editing it
                // first forks a new draft.
                if (current != null && current.StatusCode == 0 && !current.IsLocked && current.TaxonomyVersionID == taxonomyVersionID)
                    return current;
                // With no assignment for the year the source is null and the new draft starts with
                // no rules. Otherwise the current set's rules are copied even when it belongs to
                // another taxonomy version.
                return CreateDraft(financialYear, taxonomyVersionID, presentationProfileID, current == null ? (Guid?)null : current.MappingSetID, con, tran, DatabaseName);
            });
        }

        // The comparative year's editable draft; a new one takes the rules of the source set.
        public static FinancialMappingSetModel EnsureEditableMappingSetFromSource(int financialYear, Guid sourceMappingSetID, Guid taxonomyVersionID, Guid? presentationProfileID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                FinancialMappingSetModel current = CurrentSet(financialYear, con, tran, DatabaseName);
                if (current != null && current.StatusCode == 0 && !current.IsLocked && current.TaxonomyVersionID == taxonomyVersionID)
                    return current;
                // The source set is checked only when a new draft is needed. An unknown id throws
                // before any row is written.
                if (FinancialReportingMappingDAL.SelectMappingSet(sourceMappingSetID, con, tran, DatabaseName) == null)
                    throw new InvalidOperationException("Mapping مبنا پیدا نشد.");
                // The draft copies the rules of the given source set, not those of the year's
                // current set. The current set only loses its place in the assignment.
                return CreateDraft(financialYear, taxonomyVersionID, presentationProfileID, sourceMappingSetID, con, tran, DatabaseName);
            });
        }

        /// <summary>
        /// Each item replaces both the mapping and any exclusion of its account with one type 1
        /// rule. If two items share a GAccID, the later delete removes the earlier insert, so the
        /// last item wins. An empty list writes nothing.
        /// </summary>
        public static void SaveSimpleAccountMappings(Guid mappingSetID, List<FinancialSimpleAccountMappingModel> items, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                foreach (FinancialSimpleAccountMappingModel item in items)
                {
                    // Deleting type 2 as well means saving a mapping also lifts an exclusion of
                    // that account.
                    DeleteRules(mappingSetID, item.GAccID, "1, 2", con, tran, DatabaseName);
                    DbHelper.Execute(@"INSERT INTO tblFinancialMappingRule (MappingRuleID, MappingSetID, RuleTypeCode, GAccID, TaxonomyLineID, IncludeDescendants, Priority)
                        VALUES (@MappingRuleID, @mappingSetID, 1, @GAccID, @TaxonomyLineID, @IncludeDescendants, @Priority)",
                        new { MappingRuleID = Guid.NewGuid(), mappingSetID, item.GAccID, item.TaxonomyLineID, item.IncludeDescendants, item.Priority }, con, tran, DatabaseName);
                }
                // The lambda has to return a value for InTransaction; this result is not used.
                return 0;
            });
        }

        /// <summary>
        /// Deletes only the type 1 rule, so any exclusion stays. This single statement runs on the
        /// given connection without InTransaction.
        /// </summary>
        public static void RemoveSimpleAccountMapping(Guid mappingSetID, Guid gAccID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DeleteRules(mappingSetID, gAccID, "1", SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Deleting both types first leaves the account with exactly one rule, the exclusion. That
        /// rule has no TaxonomyLineID, priority 0 and IncludeDescendants off.
        /// </summary>
        public static void ExcludeAccount(Guid mappingSetID, Guid gAccID, string reason, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                DeleteRules(mappingSetID, gAccID, "1, 2", con, tran, DatabaseName);
                return DbHelper.Execute(@"INSERT INTO tblFinancialMappingRule (MappingRuleID, MappingSetID, RuleTypeCode, GAccID, IncludeDescendants, Priority, Reason)
                    VALUES (@MappingRuleID, @mappingSetID, 2, @gAccID, 0, 0, @reason)", new { MappingRuleID = Guid.NewGuid(), mappingSetID, gAccID, reason }, con, tran, DatabaseName);
            });
        }

        /// <summary>
        /// Deletes only the type 2 rule; a type 1 mapping of the account, if any, stays.
        /// </summary>
        public static void RemoveAccountExclusion(Guid mappingSetID, Guid gAccID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DeleteRules(mappingSetID, gAccID, "2", SqlCon, SqlTran, DatabaseName);
        }

        // The set becomes the year's active, locked set; the one active before it is retired (status 2).
        public static void ActivateMappingSet(Guid mappingSetID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The order matters: retiring first only touches the set that was active before. If
            // the activation ran first, the year-wide retire update would also hit the newly
            // activated set. An unknown id makes both updates match no rows. The assignment table
            // is not changed here.
            FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                DbHelper.Execute(@"UPDATE tblFinancialMappingSet SET StatusCode = 2 WHERE StatusCode = 1
                    AND FinancialYear = (SELECT FinancialYear FROM tblFinancialMappingSet WHERE MappingSetID = @mappingSetID)", new { mappingSetID }, con, tran, DatabaseName);
                return DbHelper.Execute("UPDATE tblFinancialMappingSet SET StatusCode = 1, IsLocked = 1 WHERE MappingSetID = @mappingSetID", new { mappingSetID }, con, tran, DatabaseName);
            });
        }

        /// <summary>
        /// Returns null both when the year has no assignment and when the assigned set row is
        /// missing.
        /// </summary>
        private static FinancialMappingSetModel CurrentSet(int financialYear, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            FinancialMappingAssignmentModel assignment = FinancialReportingMappingDAL.SelectAssignment(financialYear, SqlCon, SqlTran, DatabaseName);
            return assignment == null ? null : FinancialReportingMappingDAL.SelectMappingSet(assignment.MappingSetID, SqlCon, SqlTran, DatabaseName);
        }

        private static FinancialMappingSetModel CreateDraft(int financialYear, Guid taxonomyVersionID, Guid? presentationProfileID, Guid? sourceMappingSetID, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // The model doubles as the parameter object for the set insert and for both assignment
            // statements below.
            FinancialMappingSetModel set = new FinancialMappingSetModel
            {
                MappingSetID = Guid.NewGuid(),
                TaxonomyVersionID = taxonomyVersionID,
                FinancialYear = financialYear,
                SetNo = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(SetNo), 0) + 1 FROM tblFinancialMappingSet WHERE FinancialYear = @financialYear", new { financialYear }, SqlCon, SqlTran, DatabaseName)),
                PresentationProfileID = presentationProfileID,
                SourceMappingSetID = sourceMappingSetID,
                CreatedAt = DateTime.Now
            };
            // New sets always start as status 0 and unlocked, which is the state the Ensure
            // methods reuse.
            DbHelper.Execute(@"INSERT INTO tblFinancialMappingSet (MappingSetID, TaxonomyVersionID, FinancialYear, SetNo, StatusCode, IsLocked, PresentationProfileID, SourceMappingSetID, CreatedAt)
                VALUES (@MappingSetID, @TaxonomyVersionID, @FinancialYear, @SetNo, 0, 0, @PresentationProfileID, @SourceMappingSetID, @CreatedAt)", set, SqlCon, SqlTran, DatabaseName);
            // Each copied rule gets a new id and the new set id. The AccCode, AccName and LineCode
            // that SelectRules joins in are not inserted.
            foreach (FinancialMappingRuleModel rule in sourceMappingSetID.HasValue ? FinancialReportingMappingDAL.SelectRules(sourceMappingSetID.Value, SqlCon, SqlTran, DatabaseName) : new List<FinancialMappingRuleModel>())
            {
                rule.MappingRuleID = Guid.NewGuid();
                rule.MappingSetID = set.MappingSetID;
                DbHelper.Execute(@"INSERT INTO tblFinancialMappingRule (MappingRuleID, MappingSetID, RuleTypeCode, GAccID, TaxonomyLineID, IncludeDescendants, Priority, Reason)
                    VALUES (@MappingRuleID, @MappingSetID, @RuleTypeCode, @GAccID, @TaxonomyLineID, @IncludeDescendants, @Priority, @Reason)", rule, SqlCon, SqlTran, DatabaseName);
            }
            // Update or insert: the year keeps one assignment row, and the new draft becomes the
            // assigned set right away, before any activation.
            if (DbHelper.Execute("UPDATE tblFinancialMappingAssignment SET MappingSetID = @MappingSetID WHERE FinancialYear = @FinancialYear", set, SqlCon, SqlTran, DatabaseName) == 0)
                DbHelper.Execute("INSERT INTO tblFinancialMappingAssignment (FinancialYear, MappingSetID) VALUES (@FinancialYear, @MappingSetID)", set, SqlCon, SqlTran, DatabaseName);
            return set;
        }

        /// <summary>
        /// ruleTypes is placed into the IN list as text; the callers pass "1", "2" or "1, 2".
        /// </summary>
        private static void DeleteRules(Guid mappingSetID, Guid gAccID, string ruleTypes, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            DbHelper.Execute("DELETE FROM tblFinancialMappingRule WHERE MappingSetID = @mappingSetID AND GAccID = @gAccID AND RuleTypeCode IN (" + ruleTypes + ")",
                new { mappingSetID, gAccID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
