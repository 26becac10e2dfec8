/*
 * Assigns the accounts of a financial year to lines of that year's active taxonomy version, using
 * mapping sets found through the year's assignment. Reads go through FinancialReportingMappingDAL
 * and writes go through FinancialReportingMappingCommandDAL, while taxonomy versions, presentation
 * profiles and lines come from the shared _foundation instance. Suggestions are built for accounts
 * that are neither mapped nor excluded, first from FinancialReportingLegacySuggestionCatalog and
 * then from account codes found in legacy formulas. They can be applied one at a time or in bulk
 * above a confidence threshold. Activation is refused while validation counts show conflicts or
 * unmapped accounts with movement, and most operations exist in a date-range form and a period-end
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using JalnovoAccData.FinancialReporting;
using JalnovoAccModel.FinancialReporting;

namespace ZalnoNix.FinancialReporting
{
    /// <summary>
    /// DataObject is the System.ComponentModel attribute that marks the class for design-time
    /// data-source tooling. The class keeps no state besides the _foundation helper, so each call
    /// reads its data again through the DAL classes.
    /// </summary>
    [DataObject]
    public class FinancialReportingMappingBLL
    {
        #region Public View Methods

        /// <summary>
        /// Resolves the set in two steps: the year's assignment gives a MappingSetID, which is then
        /// loaded. Returns null when the year has no assignment. GetAccountOverview and
        /// RemoveAccountMapping treat that null as "no set yet" rather than as an error.
        /// </summary>
        public FinancialMappingSetModel GetCurrentMappingSet(int financialYear, string DatabaseName = "")
        {
            FinancialMappingAssignmentModel assignment = FinancialReportingMappingDAL.SelectAssignment(financialYear, null, null, DatabaseName);
            if (assignment == null)
                return null;

            return FinancialReportingMappingDAL.SelectMappingSet(assignment.MappingSetID, null, null, DatabaseName);
        }

        /// <summary>
        /// Throws InvalidOperationException when the year has no active taxonomy version. Otherwise
        /// it picks the presentation profile to pass to the command DAL: the first profile flagged
        /// IsDefault, else the first profile in the list, else null. For profiles [A, B default, C
        /// default], B is chosen; for [A, B] with no default, A is chosen; for an empty list, null
        /// is passed. The returned set is the one that AssignAccount, ExcludeAccount and the bulk
        /// apply methods write into.
        /// </summary>
        public FinancialMappingSetModel EnsureEditableMappingSet(int financialYear, string DatabaseName = "")
        {
            FinancialTaxonomyVersionModel version = _foundation.GetActiveTaxonomyVersion(financialYear, DatabaseName);
            if (version == null)
                throw new InvalidOperationException("Taxonomy فعال برای سال مالی پیدا نشد.");

            Guid? defaultPresentationProfileID = null;
            List<FinancialPresentationProfileModel> profiles = _foundation.GetPresentationProfiles(version.TaxonomyVersionID, DatabaseName);
            for (int i = 0; i < profiles.Count; i++)
            {
                if (profiles[i].IsDefault)
                {
                    defaultPresentationProfileID = profiles[i].PresentationProfileID;
                    break;
                }
            }
            if (!defaultPresentationProfileID.HasValue && profiles.Count > 0)
                defaultPresentationProfileID = profiles[0].PresentationProfileID;

            return FinancialReportingMappingCommandDAL.EnsureEditableMappingSet(financialYear, version.TaxonomyVersionID, defaultPresentationProfileID, null, null, DatabaseName);
        }

        /// <summary>
        /// Builds the editable set for a comparative year from the set given by sourceMappingSetID.
        /// The taxonomy version is looked up for the comparative year, not for the source set's
        /// year. presentationProfileID is passed on as given, including null, without the
        /// default-profile selection that EnsureEditableMappingSet performs. The year and source ID
        /// are both checked before any database call.
        /// </summary>
        public FinancialMappingSetModel EnsureComparativeEditableMappingSet(int comparativeFinancialYear, Guid sourceMappingSetID, Guid? presentationProfileID, string DatabaseName = "")
        {
            if (comparativeFinancialYear <= 0)
                throw new ArgumentOutOfRangeException("comparativeFinancialYear");
            if (sourceMappingSetID == Guid.Empty)
                throw new ArgumentException("Mapping مبنای سال جاری مشخص نیست.", "sourceMappingSetID");

            FinancialTaxonomyVersionModel version = _foundation.GetActiveTaxonomyVersion(comparativeFinancialYear, DatabaseName);
            if (version == null)
                throw new InvalidOperationException("Taxonomy فعال برای سال مقایسه‌ای پیدا نشد.");

            return FinancialReportingMappingCommandDAL.EnsureEditableMappingSetFromSource(
                comparativeFinancialYear,
                sourceMappingSetID,
                version.TaxonomyVersionID,
                presentationProfileID,
                null,
                null,
                DatabaseName);
        }

        /// <summary>
        /// Validates the year and date range before any lookup. When the year has no set yet, it
        /// passes a null mapping set ID to the DAL instead of stopping early.
        /// </summary>
        public List<FinancialAccountMappingViewModel> GetAccountOverview(int financialYear, string fromDate, string toDate, string DatabaseName = "")
        {
            ValidatePeriod(financialYear, fromDate, toDate);
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);
            Guid? mappingSetID = mappingSet == null ? (Guid?)null : mappingSet.MappingSetID;

            return FinancialReportingMappingDAL.SelectAccountMappingOverview(mappingSetID, financialYear, fromDate, toDate, null, null, DatabaseName);
        }

        /// <summary>
        /// Calculation form that takes only a period end instead of a range. Blank or
        /// whitespace-only input is rejected, which is stricter than ValidatePeriod's null-or-empty
        /// check, but the format of periodEnd is not checked here.
        /// </summary>
        public List<FinancialAccountMappingViewModel> GetAccountOverviewForCalculation(
            int financialYear,
            string periodEnd,
            string DatabaseName = "")
        {
            if (financialYear <= 0)
                throw new ArgumentOutOfRangeException("financialYear");
            if (string.IsNullOrWhiteSpace(periodEnd))
                throw new ArgumentException("Period end is required.", "periodEnd");

            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);
            Guid? mappingSetID = mappingSet == null ? (Guid?)null : mappingSet.MappingSetID;

            return FinancialReportingMappingDAL.SelectAccountMappingOverviewForCalculation(
                mappingSetID,
                financialYear,
                periodEnd,
                null,
                null,
                DatabaseName);
        }

        /// <summary>
        /// Produces at most one suggestion for each account that is neither mapped nor excluded, in
        /// overview order. Taxonomy lines are indexed by code case-insensitively, so a lookup for
        /// "ab12" finds line "AB12". When two lines share a code, the later one in the list wins.
        /// </summary>
        public List<FinancialMappingSuggestionModel> BuildSuggestionsForCalculation(
            int financialYear,
            string periodEnd,
            string DatabaseName = "")
        {
            // The overview call runs first, so its checks on year and period end fail before the
            // taxonomy lookup is made.
            List<FinancialAccountMappingViewModel> accounts = GetAccountOverviewForCalculation(financialYear, periodEnd, DatabaseName);
            FinancialTaxonomyVersionModel version = _foundation.GetActiveTaxonomyVersion(financialYear, DatabaseName);
            if (version == null)
                throw new InvalidOperationException("Taxonomy فعال برای سال مالی پیدا نشد.");

            List<FinancialTaxonomyLineModel> lines = _foundation.GetTaxonomyLines(version.TaxonomyVersionID, "", DatabaseName);
            Dictionary<string, FinancialTaxonomyLineModel> lineByCode = new Dictionary<string, FinancialTaxonomyLineModel>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < lines.Count; i++)
                lineByCode[lines[i].LineCode] = lines[i];

            Dictionary<string, List<FinancialLegacyFormulaModel>> legacyTargets =
                BuildLegacyFormulaTargets(version.TaxonomyVersionID, DatabaseName);

            List<FinancialMappingSuggestionModel> suggestions = new List<FinancialMappingSuggestionModel>();
            for (int i = 0; i < accounts.Count; i++)
            {
                FinancialAccountMappingViewModel account = accounts[i];
                if (account.IsMapped || account.IsExcluded)
                    continue;

                // The catalog is tried first, and the legacy-formula fallback runs only when the
                // catalog returns null. A catalog suggestion therefore always takes precedence
                // over a formula match for the same account.
                FinancialMappingSuggestionModel suggestion =
                    FinancialReportingLegacySuggestionCatalog.Suggest(account, lineByCode);

                if (suggestion == null)
                {
                    suggestion = SuggestFromLegacyFormula(account, legacyTargets, lineByCode);
                }

                // Accounts for which neither source gives a suggestion are left out, so the result
                // can be shorter than the number of unmapped accounts.
                if (suggestion != null)
                    suggestions.Add(suggestion);
            }

            return suggestions;
        }

        /// <summary>
        /// Returns the list from GetAccountOverviewForCalculation with suggestion fields filled in.
        /// BuildSuggestionsForCalculation loads the overview again internally, so its results are
        /// copied onto this first list by GAccID. Accounts without a suggestion keep whatever
        /// suggestion fields the DAL returned.
        /// </summary>
        public List<FinancialAccountMappingViewModel> GetAccountOverviewWithSuggestionsForCalculation(
            int financialYear,
            string periodEnd,
            string DatabaseName = "")
        {
            List<FinancialAccountMappingViewModel> accounts =
                GetAccountOverviewForCalculation(financialYear, periodEnd, DatabaseName);

            List<FinancialMappingSuggestionModel> suggestions =
                BuildSuggestionsForCalculation(financialYear, periodEnd, DatabaseName);

            // Indexing by GAccID makes the join a single pass over each list. If two suggestions
            // carried the same GAccID, the later one would overwrite the earlier.
            Dictionary<Guid, FinancialMappingSuggestionModel> byAccount =
                new Dictionary<Guid, FinancialMappingSuggestionModel>();
            for (int i = 0; i < suggestions.Count; i++)
                byAccount[suggestions[i].GAccID] = suggestions[i];

            for (int i = 0; i < accounts.Count; i++)
            {
                FinancialMappingSuggestionModel suggestion;
                if (byAccount.TryGetValue(accounts[i].GAccID, out suggestion))
                {
                    accounts[i].SuggestionLineCode = suggestion.LineCode;
                    accounts[i].SuggestionLineTitle = suggestion.LineTitleFa;
                    accounts[i].SuggestionConfidence = suggestion.Confidence;
                    accounts[i].SuggestionReason = suggestion.Reason;
                    accounts[i].HasSuggestionConflict = suggestion.HasConflict;
                }
            }

            return accounts;
        }

        /// <summary>
        /// Rebuilds the full suggestion list and applies only the entry for gAccID. Accounts that
        /// are already mapped or excluded never get a suggestion, so they end in the "no applicable
        /// suggestion" exception, as do accounts that neither source could match. Conflict
        /// suggestions are refused; one from the legacy-formula path sets no TaxonomyLineID. The
        /// accepted suggestion is written through AssignAccount without descendants, which gives it
        /// priority 100.
        /// </summary>
        public FinancialMappingSuggestionModel ApplySuggestionForAccountForCalculation(
            int financialYear,
            string periodEnd,
            Guid gAccID,
            string DatabaseName = "")
        {
            // An empty GUID is rejected before the costly suggestion rebuild.
            if (gAccID == Guid.Empty)
                throw new ArgumentException("Invalid account.", "gAccID");

            List<FinancialMappingSuggestionModel> suggestions =
                BuildSuggestionsForCalculation(financialYear, periodEnd, DatabaseName);

            FinancialMappingSuggestionModel selected = null;
            for (int i = 0; i < suggestions.Count; i++)
            {
                if (suggestions[i].GAccID == gAccID)
                {
                    selected = suggestions[i];
                    break;
                }
            }

            if (selected == null)
                throw new InvalidOperationException("برای این حساب پیشنهاد قابل اعمالی وجود ندارد.");
            if (selected.HasConflict)
                throw new InvalidOperationException("پیشنهاد این حساب دارای تداخل است و باید دستی بررسی شود.");

            AssignAccount(financialYear, selected.GAccID, selected.TaxonomyLineID, false, DatabaseName);

            return selected;
        }

        /// <summary>
        /// Applies every non-conflicting suggestion whose Confidence is at least minimumConfidence,
        /// all in one save. The threshold is inclusive: legacy-formula suggestions carry 75, so a
        /// minimumConfidence of 75 takes them and 76 skips them. The range check runs first, so 0
        /// or 101 throws before any database work. The returned count is the number of mappings
        /// handed to the save, not a count confirmed by it.
        /// </summary>
        public int ApplyHighConfidenceSuggestionsForCalculation(
            int financialYear,
            string periodEnd,
            int minimumConfidence,
            string DatabaseName = "")
        {
            if (minimumConfidence < 1 || minimumConfidence > 100)
                throw new ArgumentOutOfRangeException("minimumConfidence");

            List<FinancialMappingSuggestionModel> suggestions =
                BuildSuggestionsForCalculation(financialYear, periodEnd, DatabaseName);

            // The editable set is obtained even when no suggestion passes the filter, and the save
            // is then called with an empty list.
            FinancialMappingSetModel mappingSet = EnsureEditableMappingSet(financialYear, DatabaseName);

            List<FinancialSimpleAccountMappingModel> safeSuggestions = new List<FinancialSimpleAccountMappingModel>();
            for (int i = 0; i < suggestions.Count; i++)
            {
                if (suggestions[i].HasConflict)
                    continue;
                if (suggestions[i].Confidence < minimumConfidence)
                    continue;

                // Each bulk mapping uses IncludeDescendants false and priority 100, the same
                // values AssignAccount uses for a single account without descendants.
                safeSuggestions.Add(new FinancialSimpleAccountMappingModel
                {
                    GAccID = suggestions[i].GAccID,
                    TaxonomyLineID = suggestions[i].TaxonomyLineID,
                    IncludeDescendants = false,
                    Priority = 100
                });
            }

            FinancialReportingMappingCommandDAL.SaveSimpleAccountMappings(
                mappingSet.MappingSetID,
                safeSuggestions,
                null,
                null,
                DatabaseName);

            return safeSuggestions.Count;
        }

        /// <summary>
        /// Range-based counterpart of BuildSuggestionsForCalculation, with the same selection and
        /// precedence. The account overview comes from GetAccountOverview, so fromDate and toDate
        /// pass through ValidatePeriod first.
        /// </summary>
        public List<FinancialMappingSuggestionModel> BuildSuggestions(
            int financialYear,
            string fromDate,
            string toDate,
            string DatabaseName = "")
        {
            List<FinancialAccountMappingViewModel> accounts = GetAccountOverview(financialYear, fromDate, toDate, DatabaseName);
            FinancialTaxonomyVersionModel version = _foundation.GetActiveTaxonomyVersion(financialYear, DatabaseName);
            if (version == null)
                throw new InvalidOperationException("Taxonomy فعال برای سال مالی پیدا نشد.");

            List<FinancialTaxonomyLineModel> lines = _foundation.GetTaxonomyLines(version.TaxonomyVersionID, "", DatabaseName);
            Dictionary<string, FinancialTaxonomyLineModel> lineByCode = new Dictionary<string, FinancialTaxonomyLineModel>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < lines.Count; i++)
                lineByCode[lines[i].LineCode] = lines[i];

            Dictionary<string, List<FinancialLegacyFormulaModel>> legacyTargets =
                BuildLegacyFormulaTargets(version.TaxonomyVersionID, DatabaseName);

            List<FinancialMappingSuggestionModel> suggestions = new List<FinancialMappingSuggestionModel>();
            for (int i = 0; i < accounts.Count; i++)
            {
                FinancialAccountMappingViewModel account = accounts[i];
                if (account.IsMapped || account.IsExcluded)
                    continue;

                FinancialMappingSuggestionModel suggestion =
                    FinancialReportingLegacySuggestionCatalog.Suggest(account, lineByCode);
                if (suggestion == null)
                    suggestion = SuggestFromLegacyFormula(account, legacyTargets, lineByCode);

                if (suggestion != null)
                    suggestions.Add(suggestion);
            }

            return suggestions;
        }

        /// <summary>
        /// Range-based counterpart of GetAccountOverviewWithSuggestionsForCalculation. The overview
        /// is loaded here and again inside BuildSuggestions, and suggestion fields are copied onto
        /// this first list by GAccID.
        /// </summary>
        public List<FinancialAccountMappingViewModel> GetAccountOverviewWithSuggestions(int financialYear, string fromDate, string toDate, string DatabaseName = "")
        {
            List<FinancialAccountMappingViewModel> accounts = GetAccountOverview(financialYear, fromDate, toDate, DatabaseName);
            List<FinancialMappingSuggestionModel> suggestions = BuildSuggestions(financialYear, fromDate, toDate, DatabaseName);
            Dictionary<Guid, FinancialMappingSuggestionModel> byAccount = new Dictionary<Guid, FinancialMappingSuggestionModel>();
            for (int i = 0; i < suggestions.Count; i++)
                byAccount[suggestions[i].GAccID] = suggestions[i];

            for (int i = 0; i < accounts.Count; i++)
            {
                FinancialMappingSuggestionModel suggestion;
                if (byAccount.TryGetValue(accounts[i].GAccID, out suggestion))
                {
                    accounts[i].SuggestionLineCode = suggestion.LineCode;
                    accounts[i].SuggestionLineTitle = suggestion.LineTitleFa;
                    accounts[i].SuggestionConfidence = suggestion.Confidence;
                    accounts[i].SuggestionReason = suggestion.Reason;
                    accounts[i].HasSuggestionConflict = suggestion.HasConflict;
                }
            }

            return accounts;
        }

        /// <summary>
        /// Writes one account-to-line mapping into the editable set and returns that set. Priority
        /// follows includeDescendants: 200 when the mapping also covers descendant accounts, 100
        /// when it covers the account alone. Neither gAccID nor taxonomyLineID is checked here, so
        /// any value reaches the save.
        /// </summary>
        public FinancialMappingSetModel AssignAccount(int financialYear, Guid gAccID, Guid taxonomyLineID, bool includeDescendants, string DatabaseName = "")
        {
            FinancialMappingSetModel mappingSet = EnsureEditableMappingSet(financialYear, DatabaseName);

            FinancialSimpleAccountMappingModel item = new FinancialSimpleAccountMappingModel();
            item.GAccID = gAccID;
            item.TaxonomyLineID = taxonomyLineID;
            item.IncludeDescendants = includeDescendants;
            item.Priority = includeDescendants ? 200 : 100;

            List<FinancialSimpleAccountMappingModel> items = new List<FinancialSimpleAccountMappingModel>();
            items.Add(item);

            FinancialReportingMappingCommandDAL.SaveSimpleAccountMappings(mappingSet.MappingSetID, items, null, null, DatabaseName);
            return mappingSet;
        }

        /// <summary>
        /// Does nothing when the year has no mapping set. If the current set's status code is not 0
        /// or it is locked, it is replaced by the set from EnsureEditableMappingSet before the
        /// removal. A set with status 0 that is unlocked is used as it is.
        /// </summary>
        public void RemoveAccountMapping(int financialYear, Guid gAccID, string DatabaseName = "")
        {
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);
            if (mappingSet == null)
                return;

            if (mappingSet.StatusCode != 0 || mappingSet.IsLocked)
                mappingSet = EnsureEditableMappingSet(financialYear, DatabaseName);

            FinancialReportingMappingCommandDAL.RemoveSimpleAccountMapping(mappingSet.MappingSetID, gAccID, null, null, DatabaseName);
        }

        /// <summary>
        /// Unlike RemoveAccountMapping, there is no early return when the year has no set.
        /// EnsureEditableMappingSet is called at once, and the exclusion with its reason is written
        /// into the set it returns.
        /// </summary>
        public void ExcludeAccount(int financialYear, Guid gAccID, string reason, string DatabaseName = "")
        {
            FinancialMappingSetModel mappingSet = EnsureEditableMappingSet(financialYear, DatabaseName);
            FinancialReportingMappingCommandDAL.ExcludeAccount(mappingSet.MappingSetID, gAccID, reason, null, null, DatabaseName);
        }

        /// <summary>
        /// Follows the same steps as RemoveAccountMapping. No set means no action, and a set with a
        /// nonzero status code or a locked flag is replaced by the editable one before the
        /// exclusion is removed.
        /// </summary>
        public void RestoreExcludedAccount(int financialYear, Guid gAccID, string DatabaseName = "")
        {
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);
            if (mappingSet == null)
                return;

            if (mappingSet.StatusCode != 0 || mappingSet.IsLocked)
                mappingSet = EnsureEditableMappingSet(financialYear, DatabaseName);

            FinancialReportingMappingCommandDAL.RemoveAccountExclusion(mappingSet.MappingSetID, gAccID, null, null, DatabaseName);
        }

        /// <summary>
        /// Range-based counterpart of ApplySuggestionForAccountForCalculation, with the same
        /// lookup, refusal rules and priority-100 assignment.
        /// </summary>
        public FinancialMappingSuggestionModel ApplySuggestionForAccount(int financialYear, string fromDate, string toDate, Guid gAccID, string DatabaseName = "")
        {
            if (gAccID == Guid.Empty)
                throw new ArgumentException("Invalid account.", "gAccID");

            List<FinancialMappingSuggestionModel> suggestions = BuildSuggestions(financialYear, fromDate, toDate, DatabaseName);
            FinancialMappingSuggestionModel selected = null;
            for (int i = 0; i < suggestions.Count; i++)
            {
                if (suggestions[i].GAccID == gAccID)
                {
                    selected = suggestions[i];
                    break;
                }
            }

            if (selected == null)
                throw new InvalidOperationException("برای این حساب پیشنهاد قابل اعمالی وجود ندارد.");
            if (selected.HasConflict)
                throw new InvalidOperationException("پیشنهاد این حساب دارای تداخل است و باید دستی تعیین تکلیف شود.");

            AssignAccount(financialYear, selected.GAccID, selected.TaxonomyLineID, false, DatabaseName);
            return selected;
        }

        /// <summary>
        /// Range-based counterpart of ApplyHighConfidenceSuggestionsForCalculation. The conflict
        /// and threshold filters are combined into one condition but select the same suggestions.
        /// </summary>
        public int ApplyHighConfidenceSuggestions(int financialYear, string fromDate, string toDate, int minimumConfidence, string DatabaseName = "")
        {
            if (minimumConfidence < 1 || minimumConfidence > 100)
                throw new ArgumentOutOfRangeException("minimumConfidence");

            List<FinancialMappingSuggestionModel> suggestions = BuildSuggestions(financialYear, fromDate, toDate, DatabaseName);
            FinancialMappingSetModel mappingSet = EnsureEditableMappingSet(financialYear, DatabaseName);
            List<FinancialSimpleAccountMappingModel> safeSuggestions = new List<FinancialSimpleAccountMappingModel>();
            for (int i = 0; i < suggestions.Count; i++)
            {
                if (suggestions[i].HasConflict || suggestions[i].Confidence < minimumConfidence)
                    continue;

                safeSuggestions.Add(new FinancialSimpleAccountMappingModel
                {
                    GAccID = suggestions[i].GAccID,
                    TaxonomyLineID = suggestions[i].TaxonomyLineID,
                    IncludeDescendants = false,
                    Priority = 100
                });
            }

            FinancialReportingMappingCommandDAL.SaveSimpleAccountMappings(mappingSet.MappingSetID, safeSuggestions, null, null, DatabaseName);
            return safeSuggestions.Count;
        }

        /// <summary>
        /// Counts accounts for the activation gate. TotalAccounts covers every row, while the other
        /// counters only see accounts with movement. Each of those goes into exactly one bucket,
        /// tested in the order conflict, excluded, mapped, unmapped, so an excluded or mapped
        /// account that also has a conflict counts as a conflict. Example: 10 accounts, 6 with
        /// movement, of which 1 is a conflict, 1 excluded, 3 mapped and 1 unmapped, gives
        /// CanActivate false because of the single unmapped account.
        /// </summary>
        public FinancialMappingValidationSummaryModel ValidateMappingForCalculation(
            int financialYear,
            string periodEnd,
            string DatabaseName = "")
        {
            List<FinancialAccountMappingViewModel> accounts =
                GetAccountOverviewForCalculation(financialYear, periodEnd, DatabaseName);
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);

            FinancialMappingValidationSummaryModel summary = new FinancialMappingValidationSummaryModel();
            summary.TotalAccounts = accounts.Count;

            for (int i = 0; i < accounts.Count; i++)
            {
                // Accounts without movement are counted only in TotalAccounts.
                if (!accounts[i].HasMovement)
                    continue;

                summary.MovementAccounts++;
                if (accounts[i].HasConflict)
                    summary.ConflictAccounts++;
                else if (accounts[i].IsExcluded)
                    summary.ExcludedMovementAccounts++;
                else if (accounts[i].IsMapped)
                    summary.MappedMovementAccounts++;
                else
                    summary.UnmappedMovementAccounts++;
            }

            // ComplexRuleCount is reported for display only and takes no part in CanActivate or in
            // the message. It is 0 when the year has no set.
            summary.ComplexRuleCount = mappingSet == null ? 0 :
                FinancialReportingMappingDAL.SelectComplexRuleCount(mappingSet.MappingSetID, null, null, DatabaseName);

            // CanActivate requires an existing set with status code 0 that is not locked, no
            // conflicts, no unmapped movement accounts and at least one mapped movement account.
            // Excluded accounts neither block nor satisfy it, so a year in which every movement
            // account is excluded cannot activate.
            summary.CanActivate = mappingSet != null &&
                                  mappingSet.StatusCode == 0 &&
                                  !mappingSet.IsLocked &&
                                  summary.ConflictAccounts == 0 &&
                                  summary.UnmappedMovementAccounts == 0 &&
                                  summary.MappedMovementAccounts > 0;

            summary.Message = BuildValidationMessage(summary);
            return summary;
        }

        /// <summary>
        /// Guards activation with the validation counts and throws on the first failing rule, in
        /// the order: no set, conflicts, no mapped movement account, unmapped movement accounts.
        /// Only these count rules are enforced here; the CanActivate flag itself is not read.
        /// </summary>
        public void ActivateMappingForCalculation(
            int financialYear,
            string periodEnd,
            string DatabaseName = "")
        {
            // The set is fetched before validation, so a missing set fails with its own message;
            // validation then fetches it again on its own.
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);
            if (mappingSet == null)
                throw new InvalidOperationException("هیچ مجموعه نگاشتی برای این سال ساخته نشده است.");

            FinancialMappingValidationSummaryModel validation =
                ValidateMappingForCalculation(financialYear, periodEnd, DatabaseName);

            if (validation.ConflictAccounts > 0)
                throw new InvalidOperationException("تا زمانی که تداخل نگاشت وجود دارد فعال‌سازی مجاز نیست.");
            if (validation.MappedMovementAccounts == 0)
                throw new InvalidOperationException("حداقل یک حساب دارای گردش باید نگاشت شده باشد.");
            if (validation.UnmappedMovementAccounts > 0)
                throw new InvalidOperationException("تا زمانی که حساب دارای گردش بدون نگاشت وجود دارد فعال‌سازی مجاز نیست. هر حساب را نگاشت کنید یا صریحاً «خارج از صورت‌های مالی» علامت بزنید.");

            FinancialReportingMappingCommandDAL.ActivateMappingSet(mappingSet.MappingSetID, null, null, DatabaseName);
        }

        /// <summary>
        /// Range-based counterpart of ValidateMappingForCalculation, with the same bucketing and
        /// CanActivate rule; only the source of the account overview differs.
        /// </summary>
        public FinancialMappingValidationSummaryModel ValidateMapping(int financialYear, string fromDate, string toDate, string DatabaseName = "")
        {
            List<FinancialAccountMappingViewModel> accounts = GetAccountOverview(financialYear, fromDate, toDate, DatabaseName);
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);

            FinancialMappingValidationSummaryModel summary = new FinancialMappingValidationSummaryModel();
            summary.TotalAccounts = accounts.Count;
            for (int i = 0; i < accounts.Count; i++)
            {
                if (!accounts[i].HasMovement)
                    continue;

                summary.MovementAccounts++;
                if (accounts[i].HasConflict)
                    summary.ConflictAccounts++;
                else if (accounts[i].IsExcluded)
                    summary.ExcludedMovementAccounts++;
                else if (accounts[i].IsMapped)
                    summary.MappedMovementAccounts++;
                else
                    summary.UnmappedMovementAccounts++;
            }

            summary.ComplexRuleCount = mappingSet == null ? 0 :
                FinancialReportingMappingDAL.SelectComplexRuleCount(mappingSet.MappingSetID, null, null, DatabaseName);
            summary.CanActivate = mappingSet != null &&
                                  mappingSet.StatusCode == 0 &&
                                  !mappingSet.IsLocked &&
                                  summary.ConflictAccounts == 0 &&
                                  summary.UnmappedMovementAccounts == 0 &&
                                  summary.MappedMovementAccounts > 0;
            summary.Message = BuildValidationMessage(summary);
            return summary;
        }

        /// <summary>
        /// Range-based counterpart of ActivateMappingForCalculation, with the same checks in the
        /// same order.
        /// </summary>
        public void ActivateMapping(int financialYear, string fromDate, string toDate, bool allowUnmapped, string DatabaseName = "")
        {
            FinancialMappingSetModel mappingSet = GetCurrentMappingSet(financialYear, DatabaseName);
            if (mappingSet == null)
                throw new InvalidOperationException("هیچ مجموعه نگاشتی برای این سال ساخته نشده است.");

            FinancialMappingValidationSummaryModel validation = ValidateMapping(financialYear, fromDate, toDate, DatabaseName);
            if (validation.ConflictAccounts > 0)
                throw new InvalidOperationException("تا زمانی که تداخل نگاشت وجود دارد فعال‌سازی مجاز نیست.");
            if (validation.MappedMovementAccounts == 0)
                throw new InvalidOperationException("حداقل یک حساب دارای گردش باید نگاشت شده باشد.");
            if (validation.UnmappedMovementAccounts > 0)
                throw new InvalidOperationException("تا زمانی که حساب دارای گردش بدون نگاشت وجود دارد فعال‌سازی مجاز نیست. هر حساب را نگاشت کنید یا صریحاً «خارج از صورت‌های مالی» علامت بزنید.");

            FinancialReportingMappingCommandDAL.ActivateMappingSet(mappingSet.MappingSetID, null, null, DatabaseName);
        }

        #endregion

        #region Legacy Suggestion Bridge

        /// <summary>
        /// Indexes legacy formulas by the account codes they mention. Each token made of a C or c
        /// at a word boundary followed by letters or digits yields the text after the C as a key,
        /// compared case-insensitively. For FormulaEng "C1101+C1102-c1101", the keys are "1101" and
        /// "1102". For each key, a row is added only if no row for the same TaxonomyLineID is
        /// already listed, so each list holds distinct lines.
        /// </summary>
        private Dictionary<string, List<FinancialLegacyFormulaModel>> BuildLegacyFormulaTargets(Guid taxonomyVersionID, string DatabaseName)
        {
            List<FinancialLegacyFormulaModel> rows =
                FinancialReportingMappingDAL.SelectLegacyFormulaMappings(taxonomyVersionID, null, null, DatabaseName);

            Dictionary<string, List<FinancialLegacyFormulaModel>> result =
                new Dictionary<string, List<FinancialLegacyFormulaModel>>(StringComparer.OrdinalIgnoreCase);
            // Built once per call and reused for every row. A token such as "AC12" yields no key
            // because no word boundary comes before its C.
            Regex regex = new Regex(@"\bC([0-9A-Za-z]+)\b", RegexOptions.IgnoreCase);

            for (int i = 0; i < rows.Count; i++)
            {
                // Rows with a null or empty formula add nothing to the index.
                if (string.IsNullOrEmpty(rows[i].FormulaEng))
                    continue;

                MatchCollection matches = regex.Matches(rows[i].FormulaEng);
                for (int j = 0; j < matches.Count; j++)
                {
                    // Group 1 holds the code without its leading C.
                    string accountCode = matches[j].Groups[1].Value;
                    List<FinancialLegacyFormulaModel> current;
                    if (!result.TryGetValue(accountCode, out current))
                    {
                        current = new List<FinancialLegacyFormulaModel>();
                        result[accountCode] = current;
                    }

                    // The first row seen for a line is kept, and later rows for that line,
                    // possibly with a different LegacyCode, are dropped. This decides which
                    // LegacyCode appears in the suggestion reason.
                    bool exists = false;
                    for (int k = 0; k < current.Count; k++)
                        if (current[k].TaxonomyLineID == rows[i].TaxonomyLineID)
                            exists = true;

                    if (!exists)
                        current.Add(rows[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Turns the formula index into a suggestion for one account; a null AccCode is looked up
        /// as an empty string instead of being passed to the dictionary. Two or more lines for the
        /// code give a conflict suggestion with confidence 0 and no target line. Exactly one line
        /// gives confidence 75, but only when a line with that code exists in the current taxonomy
        /// and allows mapping; otherwise the result is null.
        /// </summary>
        private FinancialMappingSuggestionModel SuggestFromLegacyFormula(FinancialAccountMappingViewModel account, Dictionary<string, List<FinancialLegacyFormulaModel>> targets,
            IDictionary<string, FinancialTaxonomyLineModel> lineByCode)
        {
            List<FinancialLegacyFormulaModel> matches;
            if (!targets.TryGetValue(account.AccCode ?? string.Empty, out matches) || matches.Count == 0)
                return null;

            // A count above one means distinct taxonomy lines, because BuildLegacyFormulaTargets
            // removes repeats of the same line.
            if (matches.Count > 1)
            {
                return new FinancialMappingSuggestionModel
                {
                    GAccID = account.GAccID,
                    AccCode = account.AccCode,
                    AccName = account.AccName,
                    Confidence = 0,
                    Reason = "این حساب در فرمول‌های قدیمی چند ردیف متفاوت استفاده شده و نیازمند بررسی است.",
                    HasConflict = true
                };
            }

            FinancialTaxonomyLineModel line;
            // The line is looked up again by code in the current taxonomy instead of relying on
            // the formula row's ID alone. A code missing from lineByCode, or a line with
            // AllowMapping false, produces no suggestion, while the returned TaxonomyLineID still
            // comes from the formula row.
            if (!lineByCode.TryGetValue(matches[0].LineCode, out line) || !line.AllowMapping)
                return null;

            return new FinancialMappingSuggestionModel
            {
                GAccID = account.GAccID,
                AccCode = account.AccCode,
                AccName = account.AccName,
                TaxonomyLineID = matches[0].TaxonomyLineID,
                LineCode = matches[0].LineCode,
                LineTitleFa = matches[0].LineTitleFa,
                Confidence = 75,
                Reason = "پیشنهاد نیازمند بازبینی از فرمول LanbeNor قدیمی: " + matches[0].LegacyCode,
                HasConflict = false
            };
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Builds the summary text from five counters in the order movement, mapped, excluded,
        /// unmapped, conflict, separated by " | ". TotalAccounts and ComplexRuleCount are not
        /// included; the validation example above gives the values 6, 3, 1, 1, 1.
        /// </summary>
        private static string BuildValidationMessage(FinancialMappingValidationSummaryModel s)
        {
            return "حساب‌های دارای گردش: " + s.MovementAccounts.ToString() +
                   " | نگاشت‌شده: " + s.MappedMovementAccounts.ToString() +
                   " | خارج از صورت مالی: " + s.ExcludedMovementAccounts.ToString() +
                   " | بدون نگاشت: " + s.UnmappedMovementAccounts.ToString() +
                   " | تداخل: " + s.ConflictAccounts.ToString();
        }

        /// <summary>
        /// Checks used by the range-based methods. The end date is compared with the start by
        /// ordinal string comparison, which follows date order only when both dates use the same
        /// fixed-width, zero-padded, year-first format. Equal dates pass.
        /// </summary>
        private static void ValidatePeriod(int financialYear, string fromDate, string toDate)
        {
            if (financialYear <= 0)
                throw new ArgumentOutOfRangeException("financialYear");
            if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
                throw new ArgumentException("بازه تاریخ الزامی است.");
            if (string.CompareOrdinal(toDate, fromDate) < 0)
                throw new ArgumentException("تاریخ پایان نمی‌تواند قبل از تاریخ شروع باشد.");
        }

        #endregion

        /// <summary>
        /// Created once per BLL instance and used for every taxonomy version, presentation profile
        /// and taxonomy line lookup in the class.
        /// </summary>
        private readonly FinancialReportingFoundationBLL _foundation = new FinancialReportingFoundationBLL();
    }
}
