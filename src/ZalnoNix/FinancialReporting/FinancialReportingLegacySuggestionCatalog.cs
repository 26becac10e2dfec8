/*
 * Proposes a taxonomy line for a ledger account. It first looks up the trimmed account code in a
 * fixed catalog, and only when the code is absent does it match keywords in the account name in a
 * set order. Either path goes through Create, which returns null unless the caller's lineByCode
 * holds that line code as active and mappable. The catalog is built once when the type initialises
 * and is only read afterwards.
 */
using System;
using System.Collections.Generic;
using JalnovoAccModel.FinancialReporting;

namespace ZalnoNix.FinancialReporting
{
    /// <summary>
    /// Stateless apart from the read-only catalog, so concurrent calls only read shared data.
    /// </summary>
    internal static class FinancialReportingLegacySuggestionCatalog
    {
        /// <summary>
        /// Keys are account codes compared with OrdinalIgnoreCase, and values are the line code,
        /// confidence and reason to suggest.
        /// </summary>
        private static readonly Dictionary<string, Item> _byAccountCode = BuildCatalog();

        /// <summary>
        /// Returns null when the account has no code, when nothing matches, or when the matched
        /// line is unusable in lineByCode.
        /// </summary>
        public static FinancialMappingSuggestionModel Suggest(
            FinancialAccountMappingViewModel account,
            IDictionary<string, FinancialTaxonomyLineModel> lineByCode)
        {
            // A whitespace-only code passes this check and is trimmed to "" for the lookup.
            if (account == null || string.IsNullOrEmpty(account.AccCode)) return null;

            Item item;
            // A catalog hit returns straight away even if Create yields null, so an account whose
            // catalog line is inactive is never retried by name.
            if (_byAccountCode.TryGetValue(account.AccCode.Trim(), out item))
                return Create(account, item, lineByCode);

            // تشخیص از روی عنوان حساب
            string accName = account.AccName ?? string.Empty;
            string lineCode = null;
            int confidence = 0;
            string reason = null;

            // The branches are tried in order and the first hit wins. The REV.RETURNS and
            // REV.DISCOUNT checks sit before REV.SALES_GOODS, so a name matching both a returns or
            // discount phrase and a sales phrase gets the earlier line.
            if (ContainsAny(accName, "حقوق", "دستمزد", "مزایا"))
            { lineCode = "FS.PL.OPEX.EMPLOYEE"; confidence = 90; reason = "تشخیص از عنوان حساب: حقوق/دستمزد/مزایا"; }
            else if (ContainsAny(accName, "استهلاک"))
            { lineCode = "FS.PL.OPEX.DEPRECIATION"; confidence = 90; reason = "تشخیص از عنوان حساب: استهلاک"; }
            else if (ContainsAny(accName, "هزینه مالی", "کارمزد بانکی", "بهره تسهیلات"))
            { lineCode = "FS.PL.FIN.FINANCE_COST"; confidence = 88; reason = "تشخیص از عنوان حساب: هزینه مالی"; }
            else if (ContainsAny(accName, "تسعیر"))
            { lineCode = "FS.PL.FIN.FX_GAIN_LOSS"; confidence = 82; reason = "تشخیص از عنوان حساب: تسعیر ارز"; }
            else if (ContainsAny(accName, "برگشت از فروش"))
            { lineCode = "FS.PL.REV.RETURNS"; confidence = 92; reason = "تشخیص از عنوان حساب: برگشت از فروش"; }
            else if (ContainsAny(accName, "تخفیف فروش", "تخفیفات فروش"))
            { lineCode = "FS.PL.REV.DISCOUNT"; confidence = 92; reason = "تشخیص از عنوان حساب: تخفیف فروش"; }
            else if (ContainsAny(accName, "فروش کالا", "درآمد فروش"))
            { lineCode = "FS.PL.REV.SALES_GOODS"; confidence = 85; reason = "تشخیص از عنوان حساب: فروش"; }

            // No keyword matched, so no suggestion is made.
            if (lineCode == null) return null;

            // A fresh Item is built per call, carrying the branch's confidence and reason into the
            // same Create path as catalog hits.
            Item fallback = new Item(lineCode, confidence, reason);
            return Create(account, fallback, lineByCode);
        }

        /// <summary>
        /// Copies the account identity and the resolved line into a suggestion model. The line code
        /// is resolved using lineByCode's own comparer.
        /// </summary>
        private static FinancialMappingSuggestionModel Create(
            FinancialAccountMappingViewModel account,
            Item item,
            IDictionary<string, FinancialTaxonomyLineModel> lineByCode)
        {
            FinancialTaxonomyLineModel line;
            // A missing, non-mappable or inactive line gives null rather than an exception.
            if (!lineByCode.TryGetValue(item.LineCode, out line) || !line.AllowMapping || !line.IsActive)
                return null;
            return new FinancialMappingSuggestionModel
            {
                GAccID = account.GAccID,
                AccCode = account.AccCode,
                AccName = account.AccName,
                TaxonomyLineID = line.TaxonomyLineID,
                LineCode = line.LineCode,
                LineTitleFa = line.TitleFa,
                Confidence = item.Confidence,
                Reason = item.Reason
            };
        }

        /// <summary>
        /// Substring test with CurrentCultureIgnoreCase, so results follow the current thread
        /// culture. The text must be non-null, which Suggest guarantees with ?? string.Empty.
        /// </summary>
        private static bool ContainsAny(string text, params string[] words)
        {
            for (int i = 0; i < words.Length; i++)
                if (text.IndexOf(words[i], StringComparison.CurrentCultureIgnoreCase) >= 0) return true;
            return false;
        }

        /// <summary>
        /// Each Add call maps a list of account codes to one line code, confidence and reason. The
        /// same line can appear twice with different confidences, for example FS.SFP.A.CA.CASH at
        /// 98 and 80.
        /// </summary>
        private static Dictionary<string, Item> BuildCatalog()
        {
            Dictionary<string, Item> d = new Dictionary<string, Item>(StringComparer.OrdinalIgnoreCase);

            Add(d, "FS.SFP.A.CA.CASH", 98, "کد حساب قدیمی با طبقه‌بندی روشن نقد و معادل نقد", "1101", "1102", "1111", "1121", "1122");
            Add(d, "FS.SFP.A.CA.CASH", 80, "موجودی بانک مسدودی؛ طبقه‌بندی نهایی به ماهیت محدودیت وابسته است", "1123");
            Add(d, "FS.SFP.A.CA.ST_INV", 98, "فرمول استاندارد قدیمی ترازنامه", "1211");
            Add(d, "FS.SFP.A.CA.TRADE_REC", 98, "کد حساب قدیمی با طبقه‌بندی روشن دریافتنی تجاری", "1301", "1901", "1902", "1903", "1904", "1905");
            Add(d, "FS.SFP.A.CA.TRADE_REC", 85, "مطالبات مشکوک‌الوصول؛ اثر کاهنده و نحوه ارائه باید بازبینی شود", "1309");
            Add(d, "FS.SFP.A.CA.NOTES_REC", 98, "اسناد دریافتنی بر اساس عنوان و کد حساب", "1501", "1511", "1521");
            Add(d, "FS.SFP.A.CA.OTHER_REC", 96, "کد حساب قدیمی با ماهیت سایر دریافتنی", "1401", "1402", "1411", "1412", "1413", "1414", "1429", "1430");
            Add(d, "FS.SFP.A.CA.OTHER_REC", 95, "سپرده نزد اشخاص/شرکت‌ها؛ از دریافتنی تجاری جدا نگهداری شود", "1339");
            Add(d, "FS.SFP.A.CA.OTHER_REC", 95, "سایر بدهکاران؛ طبقه‌بندی عمومی سایر دریافتنی", "1340");
            Add(d, "FS.SFP.A.CA.RELATED_REC", 98, "فرمول استاندارد قدیمی: جاری شرکا/سهامداران", "1431");
            Add(d, "FS.SFP.A.CA.INVENTORY", 98, "کد حساب قدیمی با طبقه‌بندی روشن موجودی", "1601", "1602", "1606", "1607", "1608");
            // The lowest confidence in the catalog (72) covers the largest code group, all mapped
            // to one prepayment line.
            Add(d, "FS.SFP.A.CA.PREPAY", 72, "فرمول قدیمی سفارشات و پیش‌پرداخت‌ها را تجمیع می‌کرد", "1701", "1702", "1703", "1704", "1705", "1706", "1707", "1708", "1709", "1801", "1802", "1803", "1804", "1805", "1809", "1810", "1820");
            Add(d, "FS.SFP.A.NCA.PPE", 98, "کد حساب قدیمی با طبقه‌بندی روشن دارایی ثابت", "2101", "2102", "2103", "2104", "2105", "2106", "2191", "2192", "2193", "2194", "2195", "2196");
            Add(d, "FS.SFP.A.NCA.INTANGIBLE", 98, "فرمول استاندارد قدیمی دارایی نامشهود", "2401", "2402");
            Add(d, "FS.SFP.A.NCA.LT_INV", 94, "کد حساب قدیمی با طبقه‌بندی روشن سرمایه‌گذاری بلندمدت", "2504", "2505");
            Add(d, "FS.SFP.A.NCA.OTHER_NCA", 90, "فرمول استاندارد قدیمی سایر دارایی‌ها", "2403");
            Add(d, "FS.SFP.L.CL.TRADE_PAY", 98, "کد حساب قدیمی با طبقه‌بندی روشن پرداختنی تجاری", "3101", "3102", "3103");
            Add(d, "FS.SFP.L.CL.OTHER_PAY", 90, "فرمول استاندارد قدیمی سایر پرداختنی‌ها", "3210", "3211", "3213", "3224", "3225", "3226", "3239", "3240", "3241", "3242", "3243", "3246", "3247", "3248");
            Add(d, "FS.SFP.L.CL.RELATED_PAY", 98, "فرمول استاندارد قدیمی: جاری شرکا/سهامداران", "3220");
            Add(d, "FS.SFP.L.CL.ADVANCE", 98, "فرمول استاندارد قدیمی پیش‌دریافت", "3801", "3803");
            Add(d, "FS.SFP.L.CL.ST_BORROW", 92, "فرمول استاندارد قدیمی تسهیلات جاری", "3701", "2503");
            Add(d, "FS.SFP.L.NCL.EMP_BENEFIT", 98, "فرمول استاندارد قدیمی مزایای پایان خدمت", "4301");
            Add(d, "FS.SFP.E.CAPITAL", 98, "کد حساب قدیمی با طبقه‌بندی روشن سرمایه", "5101", "5102");
            Add(d, "FS.SFP.E.LEGAL_RESERVE", 98, "فرمول استاندارد قدیمی اندوخته قانونی", "5211");
            Add(d, "FS.SFP.E.OTHER_RESERVE", 98, "فرمول استاندارد قدیمی سایر اندوخته‌ها", "5212", "5213");
            Add(d, "FS.PL.COS.GOODS", 98, "فرمول استاندارد قدیمی بهای تمام‌شده", "7101");
            Add(d, "FS.PL.OPEX.EMPLOYEE", 92, "فرمول قدیمی هزینه حقوق و مزایا", "8001");
            Add(d, "FS.PL.FIN.FINANCE_COST", 98, "فرمول استاندارد قدیمی هزینه مالی", "8006");
            Add(d, "FS.PL.FIN.FINANCE_INCOME", 92, "فرمول قدیمی سود سپرده‌های سرمایه‌گذاری", "6910");

            return d;
        }

        /// <summary>
        /// Uses indexer assignment, so a code passed again later overwrites the earlier entry
        /// instead of throwing. Each code gets its own Item instance.
        /// </summary>
        private static void Add(Dictionary<string, Item> d, string lineCode, int confidence, string reason, params string[] accountCodes)
        {
            for (int i = 0; i < accountCodes.Length; i++)
                d[accountCodes[i]] = new Item(lineCode, confidence, reason);
        }

        /// <summary>
        /// Holder for one suggestion: the target line code, a confidence score and the reason text.
        /// Its fields are written only by the constructor.
        /// </summary>
        private sealed class Item
        {
            public string LineCode;
            public int Confidence;
            public string Reason;
            public Item(string lineCode, int confidence, string reason)
            {
                LineCode = lineCode;
                Confidence = confidence;
                Reason = reason;
            }
        }
    }
}
