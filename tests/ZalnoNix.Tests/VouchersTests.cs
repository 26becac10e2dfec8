/*
 * Integration tests for the voucher class Sanad and the static SanadData checks. They cover
 * saving, numbering, listings, approval rules, merging, a second numbering series, trial balances
 * at several levels, profit and loss statements built from formulas, and currency revaluation.
 * Each test first calls Accounts to get a small chart under a fresh code prefix, then builds
 * vouchers with Voucher and compares rows as (account, debit, credit) tuples through Rows. Voucher
 * numbers are counted per financial year, so the expected numbers in each test start at 000001.
 */
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    // Each test keeps to its own financial year, as the test class shares one database.
    public class VouchersTests : DatabaseTest
    {
        public VouchersTests(DatabaseFixture f) : base(f) { }

        private static readonly Guid User = Guid.NewGuid();
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own Sanad.
        /// </summary>
        private readonly Sanad bll = new Sanad();

        /// <summary>
        /// Static, so the count carries across tests: each Accounts call takes the next value,
        /// giving stored codes such as 10 + 1101.
        /// </summary>
        private static int prefix = 10;
        /// <summary>
        /// Maps each plain chart code to the prefixed code that is stored, for comparing against
        /// AccCode and report codes.
        /// </summary>
        private readonly Dictionary<string, string> Codes = new Dictionary<string, string>();

        // Chart under a prefix of its own: group 1 > 11 > 1101 (cash), 1102 (bank); 4 > 41 > 4101 (sales); 5 > 51 > 5101 (cost); 9 > 99 > 9901 (revaluation).
        private Dictionary<string, Guid> Accounts()
        {
            string p = (prefix++).ToString();
            Dictionary<string, Guid> ids = new Dictionary<string, Guid>();
            foreach (string code in new[] { "1", "11", "1101", "1102", "4", "41", "4101", "5", "51", "5101", "9", "99", "9901" })
            {
                // Four-digit codes are level 3; the others take their length as their level, so
                // 1101 -> 3 and 11 -> 2.
                int level = code.Length == 4 ? 3 : code.Length;
                Codes[code] = p + code;
                // The parent is the code's first level − 1 characters (1101 -> 11, 11 -> 1). The
                // array lists parents before children, so ids already holds each parent when its
                // child is inserted.
                ids[code] = AccountCodeData.Insert(p + code, "حساب " + code, 0, 0, 0, 0, level == 1 ? Guid.Empty : ids[code.Substring(0, level - 1)], level, true, Guid.Empty, 0, false, false);
            }
            return ids;
        }

        /// <summary>
        /// Builds an unsaved voucher with Status "0", described by its date. With no rows it serves
        /// as a header for merging or as input to the date checks.
        /// </summary>
        private static SanadModel Voucher(string date, params (Guid acc, decimal debit, decimal credit)[] rows) => new SanadModel
        {
            SanadDate = date, SanadDesc = "سند " + date, Status = "0", CreatedBy = User,
            lstSanadrad = rows.Select(r => new SanadradModel { GAccID = r.acc, Debit = r.debit, Credit = r.credit, Description = "ردیف" }).ToList()
        };

        private static (Guid, decimal, decimal)[] Rows(SanadModel s) => s.lstSanadrad.Select(r => (r.GAccID, r.Debit, r.Credit)).ToArray();

        [Fact]
        public void Voucher_SaveReadUpdateDelete()
        {
            var a = Accounts();
            SanadModel s = Voucher("1401/02/10", (a["1101"], 500, 0), (a["4101"], 0, 500));
            Guid id = bll.Save(s);
            // The first voucher of 1401 gets 000001, and MaxSanadNo returns the next free number.
            Assert.Equal("000001", bll.Select(id).SanadNo);
            Assert.Equal("000002", bll.MaxSanadNo(1401, Guid.Empty));
            SanadModel read = bll.Select(id);
            Assert.Equal((1401, "سند 1401/02/10"), (read.FinancialYear, read.SanadDesc));
            Assert.Equal(new[] { (a["1101"], 500m, 0m), (a["4101"], 0m, 500m) }, Rows(read));
            Assert.Equal(Codes["1101"], read.lstSanadrad[0].AccCode);

            // An empty SanadNo on update keeps the stored number. The row list is replaced, not
            // appended to.
            read.SanadNo = "";
            read.SanadDesc = "اصلاح";
            read.lstSanadrad = Voucher("", (a["1102"], 700, 0), (a["4101"], 0, 700)).lstSanadrad;
            bll.Update(read);
            SanadModel updated = bll.Select(id);
            Assert.Equal(("000001", "اصلاح"), (updated.SanadNo, updated.SanadDesc));
            Assert.Equal(new[] { (a["1102"], 700m, 0m), (a["4101"], 0m, 700m) }, Rows(updated));
            Assert.Equal(new[] { id }, bll.SelectAll(1401, User).Select(x => x.GSanadID));
            // Count in the listing is the number of rows on the voucher.
            Assert.Equal(2, bll.SelectAll(1401, User)[0].Count);

            // Delete hides the voucher from Select and SelectAll, yet SelectDeleted still returns
            // it with both rows.
            bll.Delete(updated, User);
            Assert.Null(bll.Select(id));
            Assert.Equal(2, bll.SelectDeleted(id).lstSanadrad.Count);
            Assert.Equal(new[] { id }, bll.SelectAllDeleted(1401, User).Select(x => x.GSanadID));
            Assert.Empty(bll.SelectAll(1401, User));
        }

        [Fact]
        public void Vouchers_ListsStatusAndCriteria()
        {
            var a = Accounts();
            // Saved first, so it takes 000001 though its date is later. That is why the
            // date-ordered list and the year list, which follows the number, come out in opposite
            // orders.
            Guid late = bll.Save(Voucher("1402/08/01", (a["1101"], 10, 0), (a["4101"], 0, 10)));
            SanadModel auto = Voucher("1402/01/05", (a["1101"], 20, 0), (a["4101"], 0, 20));
            auto.OperKind = 100;
            Guid early = bll.Save(auto);

            Assert.Equal(new[] { early, late }, bll.SelectByDate(1402).Select(x => x.GSanadID));
            Assert.Equal(new[] { late, early }, bll.SelectbyFinancialYearList(1402).Select(x => x.GSanadID));
            Assert.Equal(2, bll.SelectbyFinancialYear(1402).Tables[0].Rows.Count);
            // The id list is passed as SQL text, with each GUID in single quotes.
            Assert.Equal(new[] { early }, bll.SelectByListSanadID("'" + early + "'").Select(x => x.GSanadID));
            // The OperKind 100 voucher and the manual one are expected with Fasl 1 and Fasl 3, in
            // that order.
            Assert.Equal(new[] { ("دریافت", 1), ("سند دستی", 3) },
                bll.SelectAllWithOperKindNameAndFasl(1402, "1402/01/01", "1402/12/29", User).Select(x => (x.OperKindName, x.Fasl)));
            Assert.Equal("000002", bll.Exists("000002", 1402).SanadNo);
            Assert.Null(bll.Exists("000009", 1402));

            // Status "2" on the later voucher splits the per-status count into one "0" and one
            // "2".
            bll.UpdateStatus(new SanadModel { GSanadID = late, LastUpdatedBy = User }, "2");
            var status = ((System.Data.DataSet)bll.SelectbyFinancialYear_Status(1402)).Tables[0].Rows.Cast<System.Data.DataRow>()
                .Select(r => (r["Status"].ToString(), Convert.ToInt32(r["Count"])));
            Assert.Equal(new[] { ("0", 1), ("2", 1) }, status);

            SanadCriteria c = bll.GetCriteria(1402);
            // The criteria span the year's numbers and dates: 000001 to 000002 and 1402/01/05 to
            // 1402/08/01.
            Assert.Equal(("000001", "000002", "1402/01/05", "1402/08/01", 2), (c.FromSanadNo, c.ToSanadNo, c.FromDate, c.ToDate, c.Count));
        }

        [Fact]
        public void ApprovedVoucher_RefusesChangeDeleteAndEarlierDates()
        {
            var a = Accounts();
            SanadModel s = Voucher("1409/05/01", (a["1101"], 10, 0), (a["4101"], 0, 10));
            s.GSanadID = bll.Save(s);
            Guid open = bll.Save(Voucher("1409/04/01", (a["1101"], 1, 0), (a["4101"], 0, 1)));
            // The check passes before approval. The voucher dated 1409/04/01 stays unapproved for
            // the later checks.
            SanadData.CheckCredSanad(s, 1);

            bll.OkSanad(new SanadModel { GSanadID = s.GSanadID, OkBy = User });
            Assert.Equal("1", bll.Select(s.GSanadID).Status);
            Exception e = Assert.ThrowsAny<Exception>(() => SanadData.CheckCredSanad(s, 1));
            Assert.Contains("تایید شده", e.Message);
            // After approval the checks refuse a change to the approved voucher, a new voucher
            // dated 1409/04/15 (before the approved 1409/05/01), and a move of the open voucher to
            // 1409/06/01. A new voucher dated 1409/05/02 and an unknown id dated 1409/01/01 both
            // pass.
            Assert.ThrowsAny<Exception>(() => SanadData.CheckCredSanad(s.GSanadID, s.SanadDate, 2));
            Assert.ThrowsAny<Exception>(() => SanadData.CheckCredSanad(Voucher("1409/04/15"), 1));
            Assert.ThrowsAny<Exception>(() => SanadData.CheckCredSanad(open, "1409/06/01", 2));
            SanadData.CheckCredSanad(Voucher("1409/05/02"), 1);
            SanadData.CheckCredSanad(Guid.NewGuid(), "1409/01/01", 2);
        }

        [Fact]
        public void Numbering_ReplaceRenumberAndUpdate()
        {
            var a = Accounts();
            Guid[] ids = new[] { "1403/01/10", "1403/02/10", "1403/03/10", "1403/04/10" }.Select(d => bll.Save(Voucher(d, (a["1101"], 1, 0), (a["4101"], 0, 1)))).ToArray();
            string No(Guid id) => bll.Select(id).SanadNo;

            // Voucher 000004 takes number 000002 and date 1403/02/10; the old 000002 and 000003
            // each move up by one.
            Assert.True(bll.ReplaceSanad("000004", "000002", "1403/02/10", 1403));
            Assert.Equal(new[] { "000001", "000003", "000004", "000002" }, ids.Select(No));
            Assert.Equal("1403/02/10", bll.Select(ids[3]).SanadDate);

            // UpdateSanadNo renames a single number.
            bll.UpdateSanadNo("000001", "000010", 1403);
            Assert.Equal("000010", No(ids[0]));
            // Renumbers the year from 000002. The result follows date order, with the two
            // 1403/02/10 vouchers in their previous number order (ids[3] was 000002, ids[1] was
            // 000003).
            bll.ReSanadNo("000002", 1403);
            Assert.Equal(new[] { "000002", "000004", "000005", "000003" }, ids.Select(No));
        }

        [Fact]
        public void MergingAndSecondNumbering()
        {
            var a = Accounts();
            Guid first = bll.Save(Voucher("1404/01/10", (a["1101"], 5, 0), (a["4101"], 0, 5)));
            Guid second = bll.Save(Voucher("1404/01/11", (a["1102"], 7, 0), (a["4101"], 0, 7)));
            // Loads every 1404 voucher with its rows, as input for merging.
            List<SanadModel> all = bll.SelectAllForTajmi(1404);
            Assert.Equal(new[] { 2, 2 }, all.Select(x => x.lstSanadrad.Count));

            SanadModel merged = Voucher("1404/01/11");
            // Merging saves the header with all rows in list order, sets merged.GSanadID and
            // removes the source vouchers.
            bll.InsertEdghamSanad(merged, all);
            Assert.Null(bll.Select(first));
            Assert.Null(bll.Select(second));
            Assert.Equal(new[] { 5m, 0m, 7m, 0m }, bll.Select(merged.GSanadID).lstSanadrad.Select(r => r.Debit));

            // Insert_Sanad2 numbers a separate series from 000001. ReSanad2No restarts it from
            // 000050 and keeps the same order.
            Guid s2 = bll.Insert_Sanad2(bll.Select(merged.GSanadID));
            bll.Insert_Sanad2(Voucher("1404/02/01", (a["1101"], 1, 0)));
            Assert.Equal(new[] { "000001", "000002" }, bll.SelectAllSanad2(1404).Select(x => x.SanadNo));
            bll.ReSanad2No("000050", 1404);
            Assert.Equal(new[] { "000050", "000051" }, bll.SelectAllSanad2(1404).Select(x => x.SanadNo));
            Assert.Equal(s2, bll.SelectAllSanad2(1404)[0].GSanadID);
        }

        [Fact]
        public void TrialBalance_ByAccountDetailAndCurrencyLevels()
        {
            var a = Accounts();
            Guid d1 = Guid.NewGuid(), d2 = Guid.NewGuid(), usd = CurrencyTypeDAL.Insert("دلار", "USD", Guid.Empty);
            DbHelper.Execute("INSERT INTO tblSubDetailGroup (GSubDetailID, GDetailID, SubDetailCode, SubDetailName) VALUES (@d1, @g, '1001', 'علی'), (@d2, @g, '1002', 'رضا')",
                new { d1, d2, g = Guid.NewGuid() }, null, null, "");
            SanadModel opening = Voucher("1405/01/01", (a["1101"], 100, 0), (a["5101"], 0, 100));
            // Its id is passed to SelectMoroor as the opening voucher, so its amounts appear under
            // FirstDebit/FirstCredit instead of the period columns.
            Guid openingId = bll.Save(opening);
            SanadModel sale = Voucher("1405/03/01", (a["1102"], 300, 0), (a["4101"], 0, 300));
            sale.lstSanadrad[0].GSubDetailID = d1;
            sale.lstSanadrad[0].GCurrencyTypeID = usd;
            sale.lstSanadrad[0].CurrencyPrice = 3;
            bll.Save(sale);
            SanadModel pay = Voucher("1405/04/01", (a["4101"], 50, 0), (a["1102"], 0, 50));
            pay.lstSanadrad[1].GSubDetailID = d2;
            bll.Save(pay);
            // Dated after the period end of 1405/06/31, so none of the reports below include its
            // 999.
            bll.Save(Voucher("1405/09/01", (a["1101"], 999, 0), (a["4101"], 0, 999)));

            (string, decimal, decimal, decimal, decimal, decimal, decimal)[] Lines(List<MorrorModel> l) =>
                l.Select(m => (m.Code, m.FirstDebit, m.FirstCredit, m.Debit, m.Credit, m.RemainDebit, m.RemainCredit)).ToArray();

            // Level 3 rows: 1102 has debit 300, credit 50 and a remaining debit of 250; 4101
            // mirrors it with a remaining credit of 250; 1101 and 5101 carry only the opening 100.
            List<MorrorModel> moin = bll.SelectMoroor(3, 1405, "1405/02/01", "1405/06/31", User, true, openingId, 0, true, true, Guid.Empty, Guid.Empty);
            Assert.Equal(new[] { (Codes["1101"], 100m, 0m, 0m, 0m, 100m, 0m), (Codes["1102"], 0m, 0m, 300m, 50m, 250m, 0m), (Codes["4101"], 0m, 0m, 50m, 300m, 0m, 250m),
                (Codes["5101"], 0m, 100m, 0m, 0m, 0m, 100m) }, Lines(moin));
            // At level 1, group 1 adds the opening 100 to 300 − 50, leaving a remaining debit of
            // 350.
            Assert.Equal(new[] { (Codes["1"], 100m, 0m, 300m, 50m, 350m, 0m) },
                Lines(bll.SelectMoroor(1, 1405, "1405/02/01", "1405/06/31", User, true, openingId, 0, true, true, Guid.Empty, Guid.Empty)).Where(l => l.Item1 == Codes["1"]));
            // Filtered to account 11, with no opening voucher and both flags false, only 1102 is
            // expected; it is the account with rows inside the period.
            Assert.Equal(new[] { Codes["1102"] }, bll.SelectMoroor(3, 1405, "1405/02/01", "1405/06/31", User, true, Guid.Empty, 0, false, false, a["11"], Guid.Empty)
                .Select(m => m.Code));

            // Level 4 lists detail codes: 1001 from the sale row and 1002 from the payment row.
            Assert.Equal(new[] { ("1001", 300m, 0m), ("1002", 0m, 50m) },
                bll.SelectMoroor(4, 1405, "1405/01/01", "1405/06/31", User, true, Guid.Empty, 0, true, true, Guid.Empty, Guid.Empty).Select(m => (m.Code, m.Debit, m.Credit)));
            // With 2 as the eighth argument the expected single line is "10": both detail codes
            // cut to two characters and netted, 300 − 50 = 250.
            Assert.Equal(new[] { ("10", 250m) },
                bll.SelectMoroor(4, 1405, "1405/01/01", "1405/06/31", User, true, Guid.Empty, 2, true, true, Guid.Empty, Guid.Empty).Select(m => (m.Code, m.RemainDebit)));
            // Level 7 groups by currency: the one USD row, 300, with a currency amount of 3.
            MorrorModel dollar = bll.SelectMoroor(7, 1405, "1405/01/01", "1405/06/31", User, true, Guid.Empty, 0, true, true, Guid.Empty, Guid.Empty).Single();
            Assert.Equal(("USD", 300m, 3m), (dollar.Code, dollar.RemainDebit, dollar.CurrencyPrice));

            // SelectMoroorRiz drills from account 11 down to level 3. From 1405/01/01 the opening
            // 100 counts as a period amount.
            Assert.Equal(new[] { (Codes["1101"], 100m), (Codes["1102"], 250m) },
                bll.SelectMoroorRiz(1, 3, a["11"], 1405, "1405/01/01", "1405/06/31", User, true, Guid.Empty, 0, true, true).Select(m => (m.Code, m.RemainDebit)));
            // Drills from detail d2 down to level 3: the account of its only row, credited 50.
            Assert.Equal(new[] { (Codes["1102"], 0m, 50m) },
                bll.SelectMoroorRiz(4, 3, d2, 1405, "1405/01/01", "1405/06/31", User, true, Guid.Empty, 0, true, true).Select(m => (m.Code, m.Debit, m.Credit)));
            Assert.Equal(new[] { "1001" }, bll.SelectMoroorRiz(7, 4, usd, 1405, "1405/01/01", "1405/06/31", User, true, Guid.Empty, 0, true, true).Select(m => m.Code));
        }

        [Fact]
        public void ProfitAndLoss_EvaluatesStatementFormulas()
        {
            var a = Accounts();
            // These sales of 80,000,000 fall before the statement start of 1406/04/01, so they
            // feed FirstPrice only.
            bll.Save(Voucher("1406/01/20", (a["1101"], 80000000, 0), (a["4101"], 0, 80000000)));
            bll.Save(Voucher("1406/05/10", (a["1101"], 300000000, 0), (a["4101"], 0, 300000000)));
            bll.Save(Voucher("1406/05/11", (a["5101"], 120000000, 0), (a["1101"], 0, 120000000)));
            // A closing voucher with OperKind 2 that clears sales and cost. The expected figures
            // hold only if it is left out, since with it 4101 would net to zero.
            SanadModel closing = Voucher("1406/06/31", (a["4101"], 380000000, 0), (a["5101"], 0, 120000000), (a["9901"], 0, 260000000));
            closing.OperKind = 2;
            bll.Save(closing);
            string sz = "SZ" + Guid.NewGuid().ToString("N").Substring(0, 4);
            // Three statement lines under a random prefix: sales credit minus cost credit, 25% of
            // the first line, and a line that refers to sz9, which does not exist.
            DbHelper.Execute("INSERT INTO tblSM (TCode, TName, TFormulaEng) VALUES (@a, 'سود ناخالص', @fa), (@b, 'مالیات', @fb), (@c, 'ناقص', @fc)",
                new { a = sz + "1", fa = "C" + Codes["4101"] + "-C" + Codes["5101"], b = sz + "2", fb = sz + "1*25/100", c = sz + "3", fc = sz + "9*2" }, null, null, "");

            // The third line names a line that is not defined: it is reported as not worked out (-1), not waited on for ever.
            Task<List<SMTarazModel>> run = Task.Run(() => bll.Calculate_SMSodZian("1406/04/01", "1406/06/31", 1406));
            Assert.True(run.Wait(TimeSpan.FromMinutes(1)));
            List<SMTarazModel> lines = run.Result.Where(l => l.TCode.StartsWith(sz)).ToList();
            Assert.Equal(new[] { (180000000m, 80000000m), (45000000m, 20000000m), (-1m, -1m) }, lines.Select(l => (l.EndPrice, l.FirstPrice)));
        }

        [Fact]
        public void CurrencyRevaluation_PostsTheDifferenceBothWays()
        {
            var a = Accounts();
            Guid usd = CurrencyTypeDAL.Insert("دلار", "USD", Guid.Empty), bankDetail = Guid.NewGuid();
            // 100 units bought at a rate of 50 and booked as 5000.
            SanadModel buy = Voucher("1407/01/10", (a["1102"], 5000, 0), (a["1101"], 0, 5000));
            buy.lstSanadrad[0].GSubDetailID = bankDetail;
            buy.lstSanadrad[0].GCurrencyTypeID = usd;
            buy.lstSanadrad[0].CurrencyPrice = 100;
            buy.lstSanadrad[0].CurrencyRate = 50;
            bll.Save(buy);
            List<AccountCodeModel> codes = new List<AccountCodeModel> { new AccountCodeModel { GAccID = a["1102"] } };

            // At a price of 60: 100 × 60 = 6000 against 5000 booked, so 1000 is debited to the
            // bank and credited to 9901. The detail id of the source row is carried over.
            SanadModel up = bll.Select(bll.GenerateSanadTasirArz(new CurrencyPriceModel { GCurrencyTypeID = usd, EffectiveDate = "1407/02/01", Price = 60 }, User, Guid.Empty, codes, a["9901"]));
            Assert.Equal(new[] { (a["1102"], 1000m, 0m), (a["9901"], 0m, 1000m) }, Rows(up));
            Assert.Equal(bankDetail, up.lstSanadrad[0].GSubDetailID);

            // At a price of 45: 4500 against 6000, so 1500 goes the other way. The buy, the rise
            // and the fall took numbers 000001 to 000003.
            SanadModel down = bll.Select(bll.GenerateSanadTasirArz(new CurrencyPriceModel { GCurrencyTypeID = usd, EffectiveDate = "1407/03/01", Price = 45 }, User, Guid.Empty, codes, a["9901"]));
            Assert.Equal(new[] { (a["1102"], 0m, 1500m), (a["9901"], 1500m, 0m) }, Rows(down));
            Assert.Equal(("000003", "1407/03/01"), (down.SanadNo, down.SanadDate));

            // Two holdings, one up and one down by the same amount: both adjustments are kept though they net to nothing.
            SanadModel two = Voucher("1407/03/15", (a["1101"], 800, 0), (a["1101"], 1000, 0), (a["4101"], 0, 1800));
            for (int i = 0; i < 2; i++)
            {
                two.lstSanadrad[i].GSubDetailID = Guid.NewGuid();
                two.lstSanadrad[i].GCurrencyTypeID = usd;
                two.lstSanadrad[i].CurrencyPrice = 20;
            }
            bll.Save(two);
            // At 45 each 20-unit holding is worth 900: the one booked at 800 gains 100 and the one
            // booked at 1000 loses 100. The rows are sorted by credit because their order is not
            // asserted.
            SanadModel net = bll.Select(bll.GenerateSanadTasirArz(new CurrencyPriceModel { GCurrencyTypeID = usd, EffectiveDate = "1407/04/01", Price = 45 }, User, Guid.Empty,
                new List<AccountCodeModel> { new AccountCodeModel { GAccID = a["1101"] } }, a["9901"]));
            Assert.Equal(new[] { (a["1101"], 100m, 0m), (a["1101"], 0m, 100m) }, Rows(net).OrderBy(r => r.Item3));
        }
    }
}
