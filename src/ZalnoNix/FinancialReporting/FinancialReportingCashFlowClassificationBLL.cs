/*
 * Reads and updates a per-year cash-flow classification set, which maps each account and direction
 * pair to a target line of the cash-flow statement. Each public method checks its arguments and
 * then calls FinancialReportingCashFlowClassificationDAL, passing null for the two middle
 * arguments and the optional database name. GetCandidatesWithSuggestions loads the candidate
 * accounts and the set's target lines, indexes the targets by line code, and runs a fixed rule
 * cascade that attaches a suggested target, a confidence and a reason to each unresolved
 * candidate. ApplyHighConfidenceSuggestions saves the suggestions that reach a threshold through
 * SaveClassification. Activate only calls the data layer after Validate reports that the set can
 * be activated.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel.FinancialReporting;

namespace ZalnoNix.FinancialReporting
{
    /// <summary>
    /// The class keeps no fields, so one instance can serve any number of calls, and every call
    /// goes straight through to the data layer.
    /// </summary>
    [System.ComponentModel.DataObject]
    public class FinancialReportingCashFlowClassificationBLL
    {
        /// <summary>
        /// A year of zero or below throws ArgumentOutOfRangeException before any database call;
        /// otherwise whatever the data layer returns as the current set is returned unchanged.
        /// </summary>
        public FinancialCashFlowClassificationSetModel GetCurrentSet(int financialYear, string DatabaseName = "")
        {
            ValidateYear(financialYear);
            return JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .SelectCurrentSet(financialYear, null, null, DatabaseName);
        }

        public FinancialCashFlowClassificationSetModel CreateDraft(int financialYear, string DatabaseName = "")
        {
            // The year is checked the same way as in GetCurrentSet before the data layer is asked
            // to create the draft.
            ValidateYear(financialYear);
            return JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .CreateDraft(financialYear, null, null, DatabaseName);
        }

        public List<FinancialCashFlowTargetLineModel> GetTargets(Guid setID, string DatabaseName = "")
        {
            // An empty set ID returns an empty list without a database call.
            // GetCandidatesWithSuggestions relies on this: with no set it still returns
            // candidates, but none of them gets a suggestion.
            if (setID == Guid.Empty) return new List<FinancialCashFlowTargetLineModel>();

            return JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .SelectTargets(setID, null, null, DatabaseName);
        }

        public List<FinancialCashFlowAccountCandidateModel> GetCandidatesWithSuggestions(int financialYear, Guid setID, string DatabaseName = "")
        {
            ValidateYear(financialYear);

            // Candidates come from the data layer for this year and set; ApplySuggestion then
            // reads IsResolved, AccName, DirectionCode and CounterpartLineCode on each one.
            var candidates = JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .SelectCandidates(financialYear, setID, null, null, DatabaseName);

            var targets = GetTargets(setID, DatabaseName);
            // The index ignores case, so the rule codes match LineCode whatever its case. If two
            // targets share a LineCode, the later one wins because the indexer overwrites.
            var targetByCode = new Dictionary<string, FinancialCashFlowTargetLineModel>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < targets.Count; i++)
                targetByCode[targets[i].LineCode] = targets[i];

            // Each candidate is changed in place, and the same list that came from the data layer
            // is returned.
            for (int i = 0; i < candidates.Count; i++)
                ApplySuggestion(candidates[i], targetByCode);

            return candidates;
        }

        public void SaveClassification(
            Guid setID,
            FinancialCashFlowAccountCandidateModel candidate,
            Guid targetTaxonomyLineID,
            string reason,
            string DatabaseName = "")
        {
            // All three checks run before the data layer is touched. reason is not checked and may
            // be null or empty.
            if (setID == Guid.Empty)
                throw new ArgumentException("setID is required.", nameof(setID));
            if (candidate == null)
                throw new ArgumentNullException(nameof(candidate));
            if (targetTaxonomyLineID == Guid.Empty)
                throw new ArgumentException("Target cash-flow line is required.", nameof(targetTaxonomyLineID));

            // The candidate supplies only GAccID and DirectionCode, so together with setID those
            // three values identify the classification that is saved.
            JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .SaveClassification(setID, candidate.GAccID, candidate.DirectionCode, targetTaxonomyLineID,
                    reason, null, null, DatabaseName);
        }

        public void DeleteClassification(Guid setID, FinancialCashFlowAccountCandidateModel candidate, string DatabaseName = "")
        {
            // A null candidate is silently ignored, while SaveClassification throws for it; setID
            // is not checked here.
            if (candidate == null) return;

            JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .DeleteClassification(setID, candidate.GAccID, candidate.DirectionCode, null, null, DatabaseName);
        }

        public int ApplyHighConfidenceSuggestions(int financialYear, Guid setID, int minimumConfidence, string DatabaseName = "")
        {
            // The scale is 1..100, matching the confidences 50 to 99 that ApplySuggestion assigns.
            // For example, a threshold of 95 applies only the first eight rules (99, 99, 98, 98,
            // 97, 96, 96, 95) and never the rules based on other payables, other receivables,
            // related parties or the fallback.
            if (minimumConfidence < 1 || minimumConfidence > 100)
                throw new ArgumentOutOfRangeException(nameof(minimumConfidence));

            var candidates = GetCandidatesWithSuggestions(financialYear, setID, DatabaseName);
            int applied = 0;

            for (int i = 0; i < candidates.Count; i++)
            {
                var c = candidates[i];
                // A candidate has no suggestion only when its rule's line code is not among the
                // set's targets, because the cascade always picks some code. Resolved candidates
                // are skipped twice over: ApplySuggestion already leaves them untouched.
                if (c.IsResolved || !c.SuggestionTargetTaxonomyLineID.HasValue || c.SuggestionConfidence < minimumConfidence)
                    continue;

                // The saved reason is a fixed Persian prefix followed by the suggestion's reason.
                // Each save is a separate call, so an exception partway propagates and the count
                // of saves already sent is lost.
                SaveClassification(setID, c, c.SuggestionTargetTaxonomyLineID.Value,
                    "پیشنهاد خودکار - " + (c.SuggestionReason ?? string.Empty), DatabaseName);
                applied++;
            }

            return applied;
        }

        public FinancialCashFlowClassificationValidationModel Validate(int financialYear, Guid setID, string DatabaseName = "")
        {
            return JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .Validate(financialYear, setID, null, null, DatabaseName);
        }

        public void Activate(int financialYear, Guid setID, string DatabaseName = "")
        {
            // Validation is run again here, not taken from the caller, so activation depends on
            // what the data layer reports at this moment.
            var validation = Validate(financialYear, setID, DatabaseName);
            if (!validation.CanActivate)
                throw new InvalidOperationException("نسخه طبقه‌بندی جریان نقدی از نظر ساختاری قابل فعال‌سازی نیست.");

            JalnovoAccData.FinancialReporting.FinancialReportingCashFlowClassificationDAL
                .Activate(financialYear, setID, null, null, DatabaseName);
        }

        /// <summary>
        /// Rules are tried in a fixed order and the first match wins; for example, a payment
        /// account whose name holds both an employee keyword and a supplier keyword gets the
        /// employee line. Direction-agnostic rules map DirectionCode 1 to the receipt or collection
        /// code and any other value to the payment or given code.
        /// </summary>
        private static void ApplySuggestion(
            FinancialCashFlowAccountCandidateModel c,
            Dictionary<string, FinancialCashFlowTargetLineModel> targets)
        {
            // Resolved or null candidates keep whatever suggestion fields they already carry.
            if (c == null || c.IsResolved) return;

            // The name is normalized once, so every keyword test below sees the same form.
            string name = Normalize(c.AccName);
            // A null counterpart becomes empty, so the exact-match counterpart rules never fire
            // for it.
            string counterpartLineCode = c.CounterpartLineCode ?? string.Empty;
            string suggestedLineCode = null;
            int confidence = 0;
            string reason = null;

            if (c.DirectionCode == 2 && ContainsAny(name, "حقوق", "دستمزد", "مزایا", "بیمه", "سنوات", "مرخصی", "عیدی"))
            {
                suggestedLineCode = "FS.CF.OP.EMPLOYEE_PAYMENTS";
                confidence = 99;
                reason = "نام حساب ماهیت پرداخت به کارکنان/مزایای کارکنان دارد.";
            }
            else if (c.DirectionCode == 2 && ContainsAny(name, "مالیات عملکرد", "مالیات بر درآمد"))
            {
                suggestedLineCode = "FS.CF.OP.INCOME_TAX_PAID";
                confidence = 99;
                reason = "نام حساب صریحاً مالیات بر درآمد/عملکرد است.";
            }
            else if (c.DirectionCode == 2 && ContainsAny(name, "بهره", "سود تسهیلات", "هزینه مالی"))
            {
                suggestedLineCode = "FS.CF.OP.INTEREST_PAID";
                confidence = 98;
                reason = "نام حساب نشان‌دهنده هزینه مالی/بهره پرداختی است.";
            }
            else if (c.DirectionCode == 1 && ContainsAny(name, "سود سپرده", "سود بانکی", "درآمد مالی"))
            {
                suggestedLineCode = "FS.CF.OP.INTEREST_RECEIVED";
                confidence = 98;
                reason = "نام حساب نشان‌دهنده سود/درآمد مالی دریافتی است.";
            }
            else if (ContainsAny(name, "وام کارکنان", "وام پرسنل"))
            {
                suggestedLineCode = c.DirectionCode == 1 ? "FS.CF.INV.LOAN_COLLECTION" : "FS.CF.INV.LOAN_GIVEN";
                confidence = 97;
                reason = "حساب وام کارکنان/پرسنل است.";
            }
            else if (c.DirectionCode == 2 && counterpartLineCode.Equals("FS.SFP.A.CA.TRADE_REC", StringComparison.OrdinalIgnoreCase))
            {
                suggestedLineCode = "FS.CF.OP.CUSTOMER_RECEIPTS";
                confidence = 96;
                reason = "خروج وجه مرتبط با دریافتنی تجاری، تعدیل/استرداد جریان مشتری است.";
            }
            else if (c.DirectionCode == 1 && counterpartLineCode.Equals("FS.SFP.A.CA.PREPAY", StringComparison.OrdinalIgnoreCase))
            {
                suggestedLineCode = "FS.CF.OP.OTHER_OPER_RECEIPTS";
                confidence = 96;
                reason = "ورود وجه از پیش‌پرداخت معمولاً استرداد/تسویه پیش‌پرداخت عملیاتی است.";
            }
            else if (c.DirectionCode == 2 && ContainsAny(name, "تامین کننده", "تأمین کننده", "بستانکار تجاری", "خرید کالا"))
            {
                suggestedLineCode = "FS.CF.OP.SUPPLIER_PAYMENTS";
                confidence = 95;
                reason = "نام حساب ماهیت پرداخت به تامین‌کننده دارد.";
            }
            else if (counterpartLineCode.Equals("FS.SFP.L.CL.OTHER_PAY", StringComparison.OrdinalIgnoreCase))
            {
                suggestedLineCode = c.DirectionCode == 1 ? "FS.CF.OP.OTHER_OPER_RECEIPTS" : "FS.CF.OP.OTHER_OPER_PAYMENTS";
                confidence = 75;
                reason = "قاعده عمومی پیشنهادی برای سایر پرداختنی‌ها؛ نیازمند بازبینی کاربر.";
            }
            else if (counterpartLineCode.Equals("FS.SFP.A.CA.OTHER_REC", StringComparison.OrdinalIgnoreCase))
            {
                suggestedLineCode = c.DirectionCode == 1 ? "FS.CF.OP.OTHER_OPER_RECEIPTS" : "FS.CF.OP.OTHER_OPER_PAYMENTS";
                confidence = 70;
                reason = "سایر دریافتنی‌ها بدون قرینه بیشتر؛ پیشنهاد با اطمینان متوسط.";
            }
            else if (counterpartLineCode.IndexOf("RELATED_", StringComparison.OrdinalIgnoreCase) >= 0 ||
                     ContainsAny(name, "جاری شرکا", "جاری شریک", "اشخاص وابسته"))
            {
                suggestedLineCode = c.DirectionCode == 1 ? "FS.CF.FIN.CAPITAL_RECEIPT" : "FS.CF.FIN.DIVIDEND_PAYMENT";
                confidence = 55;
                reason = "حساب اشخاص وابسته/شرکا است؛ ماهیت می‌تواند سرمایه، وام یا تسویه باشد و باید دستی بررسی شود.";
            }
            else
            {
                // Because of this fallback, every unresolved candidate gets a line code; it
                // becomes a suggestion only if the set has that code.
                suggestedLineCode = c.DirectionCode == 1 ? "FS.CF.OP.OTHER_OPER_RECEIPTS" : "FS.CF.OP.OTHER_OPER_PAYMENTS";
                confidence = 50;
                reason = "پیشنهاد محافظه‌کارانه؛ برای این حساب قرینه کافی وجود ندارد.";
            }

            FinancialCashFlowTargetLineModel target;
            // If the chosen code is not a target of this set, the candidate gets no suggestion at
            // all, because lower rules are not tried.
            if (suggestedLineCode != null && targets.TryGetValue(suggestedLineCode, out target))
            {
                c.SuggestionTargetTaxonomyLineID = target.TaxonomyLineID;
                c.SuggestionLineCode = target.LineCode;
                c.SuggestionLineTitle = target.TitleFa;
                c.SuggestionConfidence = confidence;
                c.SuggestionReason = reason;
            }
        }

        private static string Normalize(string value)
        {
            // Trims the name and maps the Arabic-form yeh and kaf to their Persian forms, so
            // keywords match whichever form the account name was typed with.
            return (value ?? string.Empty)
                .Trim()
                .Replace('ي', 'ی')
                .Replace('ك', 'ک');
        }

        private static bool ContainsAny(string text, params string[] values)
        {
            // Matching is by ordinal substring, ignoring case, so a keyword also matches inside a
            // longer word. An empty text never matches.
            if (string.IsNullOrEmpty(text)) return false;
            for (int i = 0; i < values.Length; i++)
            {
                if (text.IndexOf(values[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        private static void ValidateYear(int financialYear)
        {
            // Only positive years pass; zero or a negative year throws.
            if (financialYear <= 0)
                throw new ArgumentOutOfRangeException(nameof(financialYear));
        }
    }
}
