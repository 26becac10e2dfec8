/*
 * Integration tests for the treasury business classes: cash boxes, petty-cash funds and their cost
 * documents, bank transactions, card-terminal settlements, automatic receipt and payment
 * documents, and payment requests. Each test runs against the test database through DatabaseTest
 * and builds its own records with fresh GUIDs. Posted vouchers are found through LiveVouchers by
 * the document id stored as GOperID, then compared as ordered (account, debit, credit) tuples
 * through Rows. Listings are cut to the test's own ids or to the class-wide User because the
 * tables are shared. Some setup rows go in as plain SQL through Sql.
 */
using DORSANEX.CommonLibrary;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    public class TreasuryTests : DatabaseTest
    {
        public TreasuryTests(DatabaseFixture f) : base(f) { }

        /// <summary>
        /// Static, so every test in the class shares this creator id; it is passed as CreatedBy and
        /// as the user argument of the SelectAll calls.
        /// </summary>
        private static readonly Guid User = Guid.NewGuid();

        /// <summary>
        /// Inserts a bank account row with fresh ids and account number '0101'. The bank, terminal
        /// and treasury vouchers below are expected to post to its GBankID.
        /// </summary>
        private static AccountNoModel NewAccount()
        {
            AccountNoModel a = new AccountNoModel { GAccountId = Guid.NewGuid(), GBankID = Guid.NewGuid(), GBankSubDetailID4 = Guid.NewGuid() };
            Sql("INSERT INTO tblAccountNo (GAccountID, AccountNo, AccountName, GBankID, GBankSubDetailID4, YearMonth, Ask56) VALUES (@GAccountID, '0101', 'جاری ملی', @GBankID, @GBankSubDetailID4, 0, 0)", a);
            return a;
        }

        /// <summary>
        /// Finds vouchers that carry the given operation id and are not deleted, then reloads each
        /// through SanadData.Select so that lstSanadrad is filled. An empty result means the
        /// document has no live voucher.
        /// </summary>
        private static List<SanadModel> LiveVouchers(Guid operId) =>
            DbHelper.Select<SanadModel>("SELECT * FROM tblSanad WHERE GOperID = @operId AND IsDeleted = 0", new { operId }, null, null, "")
                .Select(s => SanadData.Select(s.GSanadID)).ToList();

        /// <summary>
        /// Keeps the stored row order, so each array comparison checks the order of rows as well as
        /// the amounts.
        /// </summary>
        private static (Guid, decimal, decimal)[] Rows(SanadModel s) => s.lstSanadrad.Select(r => (r.GAccID, r.Debit, r.Credit)).ToArray();

        [Fact]
        public void Cash_RegisterReadListEditDelete()
        {
            CashBLL bll = new CashBLL();
            Guid acc = Guid.NewGuid(), dar = Guid.NewGuid();
            CashModel main = new CashModel { CashName = "صندوق مرکزی", FirstPrice = 1000, CurrentPrice = 1000, GAccID = acc, GTafzilID = Guid.NewGuid(), GAccDarID = dar };
            // Insert returns the new id, which is written back so that main can later be passed to
            // Select.
            main.GCashID = bll.Insert(main);
            // A second box on the same account with only a name; it is the one deleted at the end.
            Guid branch = bll.Insert(new CashModel { CashName = "صندوق شعبه", GAccID = acc });

            CashModel read = bll.Select(main);
            Assert.Equal(("صندوق مرکزی", 1000m, acc, dar), (read.CashName, read.CurrentPrice, read.GAccID, read.GAccDarID));
            Guid[] ids = { main.GCashID, branch };
            // Both listings are cut to this test's two ids because other rows share the table.
            // Each listing is expected to return the branch box before the main one.
            Assert.Equal(new[] { "صندوق شعبه", "صندوق مرکزی" }, bll.SelectAll().Where(c => ids.Contains(c.GCashID)).Select(c => c.CashName));
            Assert.Equal(new[] { branch, main.GCashID }, bll.SelectAllForLookUp().Where(c => ids.Contains(c.GCashID)).Select(c => c.GCashID));

            read.CashName = "صندوق اصلی";
            read.CurrentPrice = 2500;
            bll.Update(read);
            // SelectNew is expected to return the stored values after Update, here a CurrentPrice
            // of 2500.
            Assert.Equal(2500m, bll.SelectNew(read).CurrentPrice);

            bll.Delete(new CashModel { GCashID = branch });
            // Select returns null once the row is gone.
            Assert.Null(bll.Select(new CashModel { GCashID = branch }));
        }

        [Fact]
        public void Cash_DuplicateAccountsAccountUseAndNoDeleteWhileChequesAreIn()
        {
            CashBLL bll = new CashBLL();
            CashModel box = new CashModel { CashName = "صندوق", GAccID = Guid.NewGuid(), GTafzilID = Guid.NewGuid(), GAccDarID = Guid.NewGuid(), GDarTafzilID = Guid.NewGuid(), GAccVakhId = Guid.NewGuid() };
            box.GCashID = bll.Insert(box);

            // The saved box does not count as a duplicate of itself. An unsaved model with the
            // same account and detail pair does, and changing only the detail id clears the match.
            Assert.False(bll.DuplicateCode(box));
            Assert.True(bll.DuplicateCode(new CashModel { GAccID = box.GAccID, GTafzilID = box.GTafzilID }));
            Assert.False(bll.DuplicateCode(new CashModel { GAccID = box.GAccID, GTafzilID = Guid.NewGuid() }));
            // DuplicateDarCode checks the GAccDarID/GDarTafzilID pair in the same way.
            Assert.True(bll.DuplicateDarCode(new CashModel { GAccDarID = box.GAccDarID, GDarTafzilID = box.GDarTafzilID }));
            Assert.False(bll.DuplicateDarCode(box));

            // SelectByGAccID reports whether any box uses the account; here the box is found
            // through its GAccVakhId.
            Assert.True(bll.SelectByGAccID(box.GAccVakhId));
            Assert.False(bll.SelectByGAccID(Guid.NewGuid()));

            // A cheque row points at the box. While it exists, Delete is expected to leave the box
            // in place without throwing.
            Sql("INSERT INTO tblChkd (GChkdID, ChkdID, CheckPrice, OperKind, OwnerChkdType, OwnerMantaghe, DaryaftTypeCode, IsRegSayad, GCashID) VALUES (@id, 1, 100, 0, 0, 0, 1, 0, @GCashID)",
                new { id = Guid.NewGuid(), box.GCashID });
            bll.Delete(box);
            Assert.NotNull(bll.Select(box));
        }

        [Fact]
        public void TanKhah_RegisterListEditDeleteAndChecks()
        {
            TanKhahBLL bll = new TanKhahBLL();
            TanKhahModel fund = new TanKhahModel { TankhahName = "تنخواه اداری", FirstPrice = 5000, GAccID = Guid.NewGuid(), GTafzilID = Guid.NewGuid() };
            fund.GTankhahID = bll.Insert(fund);

            Assert.Equal("تنخواه اداری", bll.SelectAll().Single(t => t.GTankhahID == fund.GTankhahID).TankhahName);
            // SelectByTankhahID is true while the fund exists and false after Delete.
            Assert.True(bll.SelectByTankhahID(fund.GTankhahID));
            Assert.False(bll.DuplicateCode(fund));
            // Same rule as for cash boxes: only another model with the same account and detail
            // pair counts as a duplicate.
            Assert.True(bll.DuplicateCode(new TanKhahModel { GAccID = fund.GAccID, GTafzilID = fund.GTafzilID }));

            fund.TankhahName = "تنخواه فروش";
            bll.Update(fund);
            Assert.Equal("تنخواه فروش", bll.SelectNew(fund).TankhahName);

            bll.Delete(fund);
            Assert.False(bll.SelectByTankhahID(fund.GTankhahID));
        }

        /// <summary>
        /// Builds an unsaved cost document for the fund, numbered with the next number from
        /// GetTankhahCostAtfNo, dated in 1403 and created by User. isDetail chooses the voucher
        /// layout: one fund credit per row, or a single fund credit for the total, as the two
        /// voucher tests show.
        /// </summary>
        private TankhahCostModel NewCost(TanKhahModel fund, bool isDetail, params TankhahCostDetailModel[] rows) => new TankhahCostModel
        {
            GTankhahID = fund.GTankhahID, Tankhah = fund, TankhahName = fund.TankhahName, TankhahCostNo = new TankhahCostBLL().GetTankhahCostAtfNo(), CreateDate = "1403/02/10",
            TankhahDesc = "هزینه های اردیبهشت", IsDetail = isDetail, FinancialYear = 1403, CreatedBy = User, lstTankhahCostDetail = rows.ToList()
        };

        private static TanKhahModel NewFund()
        {
            TanKhahModel fund = new TanKhahModel { TankhahName = "تنخواه اداری", GAccID = Guid.NewGuid(), GTafzilID = Guid.NewGuid() };
            // The fund's GAccID is the account that cost vouchers credit.
            fund.GTankhahID = new TanKhahBLL().Insert(fund);
            return fund;
        }

        [Fact]
        public void TankhahCost_RegisterWithVoucherReadListEditDelete()
        {
            TankhahCostBLL bll = new TankhahCostBLL();
            TanKhahModel fund = NewFund();
            Guid food = Guid.NewGuid(), stock = Guid.NewGuid(), vendor = Guid.NewGuid(), receipt = Guid.NewGuid();
            // A stock receipt priced at 700 with Status 1. The cost row that links it is priced
            // 650, so the voucher shows which of the two prices is used.
            Sql("INSERT INTO tblReceiptStock (GReceiptStockID, Price, Status, IsReturn) VALUES (@receipt, 700, 1, 0)", new { receipt });

            TankhahCostModel cost = NewCost(fund, false,
                new TankhahCostDetailModel { TankhahCostTypeCode = 1, GAccID = food, Price = 300, Description = "پذیرایی" },
                new TankhahCostDetailModel { TankhahCostTypeCode = 2, GAccID = stock, Price = 650, GReceiptStockID = receipt, GCustAccId = vendor });
            // The second argument is true in every call that is expected to leave a voucher;
            // Update(read, false) in the next test ends with none.
            Guid id = bll.Insert(cost, true);

            TankhahCostModel read = bll.Select(new TankhahCostModel { GTankhahCostID = id });
            Assert.Equal((cost.TankhahCostNo, "تنخواه اداری", 2), (read.TankhahCostNo, read.TankhahName, read.lstTankhahCostDetail.Count));
            // Registering the cost against the receipt moves the receipt's Status from 1 to 8.
            Assert.Equal(8, Convert.ToInt32(Value("SELECT Status FROM tblReceiptStock WHERE GReceiptStockID = @receipt", new { receipt })));
            SanadModel sanad = SanadData.Select(read.GSanadId);
            // The voucher is expected with operation kind 102 and with GOperID set to the cost id,
            // which is what LiveVouchers searches by.
            Assert.Equal((read.SanadNo, (byte)102, id), (sanad.SanadNo, sanad.OperKind, sanad.GOperID));
            // the bought goods at the receipt's price, the vendor settled, the fund credited with the total
            Assert.Equal(new[] { (food, 300m, 0m), (stock, 700m, 0m), (vendor, 700m, 0m), (vendor, 0m, 700m), (fund.GAccID, 0m, 1000m) }, Rows(sanad));
            Assert.Equal(cost.TankhahCostNo, bll.SelectByID(id));
            // The next number is one more than the number just used, read as an integer.
            Assert.Equal((int.Parse(cost.TankhahCostNo) + 1).ToString(), bll.GetTankhahCostAtfNo());
            Assert.Contains(bll.SelectAll(1403, User), c => c.GTankhahCostID == id);

            // Drops the stock row and reprices the food row. On Update the receipt is expected to
            // read back with IsReturn 1 and Status 1, and the voucher is rebuilt from the
            // remaining row alone.
            read.lstTankhahCostDetail.RemoveAll(d => d.GAccID == stock);
            read.lstTankhahCostDetail[0].Price = 450;
            read.LastUpdatedBy = User;
            bll.Update(read, true);
            Assert.Equal(1, Convert.ToInt32(Value("SELECT Status FROM tblReceiptStock WHERE GReceiptStockID = @receipt AND IsReturn = 1", new { receipt })));
            // The fund credit now equals the single remaining row, 450.
            Assert.Equal(new[] { (food, 450m, 0m), (fund.GAccID, 0m, 450m) }, Rows(SanadData.Select(read.GSanadId)));

            // Delete is given a freshly read model. Afterwards the cost is gone from the year list
            // and no live voucher carries its id.
            bll.Delete(bll.Select(read), User);
            Assert.DoesNotContain(bll.SelectAll(1403, User), c => c.GTankhahCostID == id);
            Assert.Empty(LiveVouchers(id));
        }

        [Fact]
        public void TankhahCost_DetailVoucherAndDroppingTheVoucher()
        {
            TankhahCostBLL bll = new TankhahCostBLL();
            TanKhahModel fund = NewFund();
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            // With isDetail true each row gets its own pair against the fund: credits of 100 and
            // 40 rather than one credit of 140.
            Guid id = bll.Insert(NewCost(fund, true, new TankhahCostDetailModel { GAccID = a, Price = 100 }, new TankhahCostDetailModel { GAccID = b, Price = 40 }), true);

            TankhahCostModel read = bll.Select(new TankhahCostModel { GTankhahCostID = id });
            Assert.Equal(new[] { (a, 100m, 0m), (fund.GAccID, 0m, 100m), (b, 40m, 0m), (fund.GAccID, 0m, 40m) }, Rows(SanadData.Select(read.GSanadId)));

            // DeleteSanad removes only the voucher. The cost stays, and its GSanadId and SanadNo
            // read back as the empty GUID and null.
            bll.DeleteSanad(read, User);
            Assert.Empty(LiveVouchers(id));
            read = bll.Select(read);
            Assert.Equal((Guid.Empty, (string)null), (read.GSanadId, read.SanadNo));

            // Update with true posts a new voucher for a cost that has none. Update with false
            // removes the voucher and clears GSanadId again.
            bll.Update(read, true);
            Assert.Single(LiveVouchers(id));
            bll.Update(bll.Select(read), false);
            Assert.Empty(LiveVouchers(id));
            Assert.Equal(Guid.Empty, bll.Select(read).GSanadId);
        }

        [Fact]
        public void TankhahCost_ApprovedVoucherBlocksDeleteAndRollsBack()
        {
            TankhahCostBLL bll = new TankhahCostBLL();
            Guid id = bll.Insert(NewCost(NewFund(), false, new TankhahCostDetailModel { GAccID = Guid.NewGuid(), Price = 100 }), true);
            TankhahCostModel read = bll.Select(new TankhahCostModel { GTankhahCostID = id });
            // Marks the voucher as approved directly in tblSanad.
            Sql("UPDATE tblSanad SET Status = '1' WHERE GSanadID = @GSanadId", read);
            // With the static system type set to Accounting, Delete is expected to throw for an
            // approved voucher. The finally block sets the type back to Jalnovo even when the
            // assertion fails.
            AHelper.SystemType = Aplus.Accounting;
            try
            {
                Assert.ThrowsAny<Exception>(() => bll.Delete(read, User));
            }
            finally
            {
                AHelper.SystemType = Aplus.Jalnovo;
            }
            // The failed delete leaves both the detail row and the voucher in place, so no part of
            // it is kept.
            Assert.Single(bll.Select(read).lstTankhahCostDetail);
            Assert.Single(LiveVouchers(id));
        }

        [Fact]
        public void BankTrans_SaveReadListDeleteWithAVoucherPerRow()
        {
            BankTransBLL bll = new BankTransBLL();
            AccountNoModel acc = NewAccount();
            Guid fee = Guid.NewGuid(), interest = Guid.NewGuid();
            BankTransModel trans = new BankTransModel
            {
                GAccountID = acc.GAccountId, BankTransNo = bll.GetBankTransAtfNo(), BankTransDate = "1403/03/01", FinancialYear = 1403, BankTransCreatedBy = User,
                LstBankTransDetail =
                {
                    new BankTransDetailModel { BankTransDate = "1403/03/01", GAccID = fee, Credit = 50, Description = "کارمزد" },
                    new BankTransDetailModel { BankTransDate = "1403/03/02", GAccID = interest, Debit = 120 }
                }
            };
            // Upsert inserts a model that has no id and returns the new id; the later Upsert calls
            // update the same document.
            Guid id = bll.Upsert(trans);

            BankTransModel read = bll.Select(new BankTransModel { GBankTransID = id });
            // AccountName comes from the bank account row. The first number is expected to be "1"
            // and the next one "2".
            Assert.Equal(("1", "جاری ملی", 2), (read.BankTransNo, read.AccountName, read.LstBankTransDetail.Count));
            Assert.Single(bll.SelectAll(1403, User));
            Assert.Equal("2", bll.GetBankTransAtfNo());
            // Each detail row gets one voucher, dated and described from that row. The vouchers
            // are sorted by date here because LiveVouchers gives no order.
            List<SanadModel> vouchers = LiveVouchers(id).OrderBy(s => s.SanadDate).ToList();
            Assert.Equal(("کارمزد", "1403/03/02"), (vouchers[0].SanadDesc, vouchers[1].SanadDate));
            // A row Credit of 50 credits the bank's GBankID and debits the row's account. A row
            // Debit of 120 does the reverse.
            Assert.Equal(new[] { (acc.GBankID, 0m, 50m), (fee, 50m, 0m) }, Rows(vouchers[0]));
            Assert.Equal(new[] { (acc.GBankID, 120m, 0m), (interest, 0m, 120m) }, Rows(vouchers[1]));

            // Removing the first row and upserting again is expected to drop that row's voucher
            // and keep the other one.
            read.LstBankTransDetail.RemoveAt(0);
            bll.Upsert(read);
            Assert.Single(bll.Select(read).LstBankTransDetail);
            Assert.Equal("1403/03/02", Assert.Single(LiveVouchers(id)).SanadDate);

            bll.Delete(read, User);
            Assert.Empty(bll.SelectAll(1403, User));
            Assert.Empty(LiveVouchers(id));
        }

        /// <summary>
        /// Inserts a card terminal linked to the given bank account; settlements on the terminal
        /// are expected to debit that account's GBankID.
        /// </summary>
        private static Guid NewKartkhan(AccountNoModel acc)
        {
            Guid id = Guid.NewGuid();
            Sql("INSERT INTO tblKartkhan (GKartkhanID, KartkhanName, TerminalNo, GAccountID) VALUES (@id, 'پوز فروشگاه', '7788', @GAccountID)", new { id, GAccountID = acc.GAccountId });
            return id;
        }

        [Fact]
        public void TasvKartkhan_SaveReadListEditDelete()
        {
            TasvKartkhanBLL bll = new TasvKartkhanBLL();
            AccountNoModel acc = NewAccount();
            Guid pos = Guid.NewGuid(), fee = Guid.NewGuid();
            TasvKartkhanModel tasv = new TasvKartkhanModel
            {
                GKartkhanID = NewKartkhan(acc), TasvNo = bll.GetTasvKartkhanAtfNo(), TasvDate = "1403/04/01", FinancialYear = 1403, TasvCreatedBy = User,
                LstTasvKartkhanDetail = { new TasvKartkhanDetailModel { GAccID = pos, Price = 980 }, new TasvKartkhanDetailModel { GAccID = fee, Price = 20 } }
            };
            Guid id = bll.Upsert(tasv);

            TasvKartkhanModel read = bll.Select(new TasvKartkhanModel { GTasvID = id });
            Assert.Equal(("1", "پوز فروشگاه", 2), (read.TasvNo, read.KartkhanName, read.LstTasvKartkhanDetail.Count));
            Assert.Equal("2", bll.GetTasvKartkhanAtfNo());
            SanadModel sanad = SanadData.Select(read.GSanadID);
            // Operation kind 109, with one voucher for the whole settlement.
            Assert.Equal((read.SanadNo, (byte)109), (sanad.SanadNo, sanad.OperKind));
            // The bank is debited the total, 980 + 20 = 1000, and each row's account is credited
            // its own price.
            Assert.Equal(new[] { (acc.GBankID, 1000m, 0m), (pos, 0m, 980m), (fee, 0m, 20m) }, Rows(sanad));

            read.LstTasvKartkhanDetail.RemoveAt(1);
            bll.Upsert(read);
            // After the fee row is removed the voucher is rebuilt at 980 and keeps the same
            // GSanadID.
            Assert.Equal(new[] { (acc.GBankID, 980m, 0m), (pos, 0m, 980m) }, Rows(Assert.Single(LiveVouchers(id))));
            Assert.Equal(read.GSanadID, bll.Select(read).GSanadID);
            Assert.Single(bll.SelectAll(1403, User));

            bll.Delete(read, User);
            Assert.Empty(bll.SelectAll(1403, User));
            Assert.Empty(LiveVouchers(id));
        }

        [Fact]
        public void TreasuryAuto_RegisterReadListEditDeleteWithRows()
        {
            TreasuryAutoBLL bll = new TreasuryAutoBLL();
            CashModel cash = new CashModel { CashName = "صندوق", GAccID = Guid.NewGuid(), GTafzilID = Guid.NewGuid() };
            cash.GCashID = new CashBLL().Insert(cash);
            AccountNoModel acc = NewAccount();
            TreasuryAutoModel doc = new TreasuryAutoModel
            {
                TreasuryAutoDate = "1403/05/01", TreasuryAutoDesc = "انتقال وجه", FinancialYear = 1403, GCreatedBy = User,
                LstTreasuryAutoIncome = { new TreasuryAutoIncomeModel { TreasuryAutoTypeCode = 1, TreasuryAutoTypeID = cash.GCashID, TreasuryAutoIncomePrice = 900 } },
                LstTreasuryAutoOutgo = { new TreasuryAutoOutgoModel { TreasuryAutoTypeCode = 2, TreasuryAutoTypeID = acc.GAccountId, TreasuryAutoOutgoPrice = 900 } }
            };
            Guid id = bll.Insert(doc);

            TreasuryAutoModel read = bll.Select(new TreasuryAutoModel { GTreasuryAutoID = id });
            Assert.Equal("انتقال وجه", read.TreasuryAutoDesc);
            Assert.Single(bll.SelectAll(1403));
            SanadModel sanad = SanadData.Select(read.GSanadID);
            Assert.Equal((byte)OperationKind.دریافت_پرداخت_خودکار, sanad.OperKind);
            Assert.Equal(new[] { (cash.GAccID, 900m, 0m), (acc.GBankID, 0m, 900m) }, Rows(sanad));

            // Adds an outgo row straight through TreasuryAutoOutgoBLL, outside bll.Update. Both
            // lists are then reloaded from their own BLLs, so Update sees both outgo rows and the
            // edited income.
            new TreasuryAutoOutgoBLL().Insert(new TreasuryAutoOutgoModel { GTreasuryAutoID = id, TreasuryAutoTypeCode = 1, TreasuryAutoTypeID = cash.GCashID, TreasuryAutoOutgoPrice = 10 });
            Assert.Equal(2, new TreasuryAutoOutgoBLL().SelectByGTreasuryAutoID(id).Count);
            read.LstTreasuryAutoIncome = new TreasuryAutoIncomeBLL().SelectAllByGTreasuryAutoID(id);
            read.LstTreasuryAutoIncome[0].TreasuryAutoIncomePrice = 910;
            read.LstTreasuryAutoOutgo = new TreasuryAutoOutgoBLL().SelectByGTreasuryAutoID(id);
            bll.Update(read);
            // Update keeps a single voucher with the same id.
            Assert.Equal(new[] { read.GSanadID }, LiveVouchers(id).Select(s => s.GSanadID));
            List<SanadradModel> rows = SanadData.Select(read.GSanadID).lstSanadrad;
            // Three rows: cash debited 910, the bank credited 900 and cash credited 10, so each
            // side totals 910.
            Assert.Equal((3, 910m, 910m), (rows.Count, rows.Sum(r => r.Debit), rows.Sum(r => r.Credit)));

            bll.Delete(read, User);
            Assert.Empty(bll.SelectAll(1403));
            // Delete removes the income rows as well as the header.
            Assert.Empty(new TreasuryAutoIncomeBLL().SelectAllByGTreasuryAutoID(id));
            Assert.Empty(LiveVouchers(id));
        }

        [Fact]
        public void RequestPardakht_RegisterReadListFindEditStatusDelete()
        {
            RequestPardakhtBLL bll = new RequestPardakhtBLL();
            Guid boss = Guid.NewGuid(), preFactor = Guid.NewGuid(), tankhahCost = Guid.NewGuid(), requestBuy = Guid.NewGuid();
            // A pre-factor at Status 2. Setting the request row that links it to status 2 is
            // expected to move it to 4.
            Sql("INSERT INTO PreFactorMaster (GPreFactorMasterId, Status) VALUES (@preFactor, 2)", new { preFactor });
            RequestPardakhtModel request = new RequestPardakhtModel
            {
                RequestPardakhtNo = bll.SelectNextNo(), RequestPardakhtDate = "1403/06/01", FinancialYear = 1403, CreatedBy = User, ParentGuCode = boss,
                LstRequestPardakhtDetail = { new RequestPardakhtDetailModel { Price = 300, GPreFactorMasterId = preFactor }, new RequestPardakhtDetailModel { Price = 200, GTankhahCostId = tankhahCost } }
            };
            Guid id = bll.Insert(request);

            RequestPardakhtModel read = bll.Select(new RequestPardakhtModel { RequestPardakhtId = id });
            Assert.Equal((request.RequestPardakhtNo, 2), (read.RequestPardakhtNo, read.LstRequestPardakhtDetail.Count));
            Assert.Equal((int.Parse(request.RequestPardakhtNo) + 1).ToString(), bll.SelectNextNo());
            // Listing goes by ParentGuCode, so the creator User sees nothing.
            Assert.Single(bll.SelectAll(boss, 1403));
            Assert.Empty(bll.SelectAll(User, 1403));
            Assert.Equal(id, bll.SelectByGPreFactorMasterId(preFactor).RequestPardakhtId);
            Assert.Equal(id, bll.SelectByGTankhahCostId(tankhahCost).RequestPardakhtId);
            Assert.Null(bll.SelectByGRequestBuyId(requestBuy));

            read.Description = "خرید لوازم";
            read.LstRequestPardakhtDetail[1].GRequestBuyId = requestBuy;
            // The detail ids are captured before Update, to show that Update keeps the existing
            // rows rather than replacing them.
            List<Guid> rows = read.LstRequestPardakhtDetail.Select(d => d.RequestPardakhtDetailId).OrderBy(r => r).ToList();
            bll.Update(read);
            Assert.Equal(id, bll.SelectByGRequestBuyId(requestBuy).RequestPardakhtId);

            read = bll.Select(read);
            Assert.Equal(rows, read.LstRequestPardakhtDetail.Select(d => d.RequestPardakhtDetailId).OrderBy(r => r));
            read.Status = 2;
            read.LstRequestPardakhtDetail.ForEach(d => d.Status = 2);
            // UpdateStatus writes the header status and the status of each row.
            bll.UpdateStatus(read, User);
            read = bll.Select(read);
            Assert.Equal(("خرید لوازم", (byte)2, (byte)2), (read.Description, read.Status, read.LstRequestPardakhtDetail.Min(d => d.Status)));
            Assert.Equal(4, Convert.ToInt32(Value("SELECT Status FROM PreFactorMaster WHERE GPreFactorMasterId = @preFactor", new { preFactor })));

            bll.Delete(read, User);
            Assert.Empty(bll.SelectAll(boss, 1403));
            // Delete removes the detail rows from the table as well.
            Assert.Equal(0, Convert.ToInt32(Value("SELECT COUNT(*) FROM tblRequestPardakhtDetail WHERE RequestPardakhtId = @id", new { id })));
        }

        [Fact]
        public void RequestPardakht_PaymentStatusFollowsThePaidRows()
        {
            RequestPardakhtBLL bll = new RequestPardakhtBLL();
            RequestPardakhtModel request = new RequestPardakhtModel
            {
                RequestPardakhtNo = bll.SelectNextNo(), RequestPardakhtDate = "1403/06/01", FinancialYear = 1403,
                LstRequestPardakhtDetail = { new RequestPardakhtDetailModel { Price = 300 }, new RequestPardakhtDetailModel { Price = 200 } }
            };
            request.RequestPardakhtId = bll.Insert(request);
            Guid[] rows = bll.Select(request).LstRequestPardakhtDetail.Select(d => d.RequestPardakhtDetailId).ToArray();
            // Recomputes payment status for the whole year, then reads the request back.
            byte Status()
            {
                bll.UpdatePardakhtStatus(1403);
                return bll.Select(request).PardakhtStatus;
            }

            Assert.Equal(0, Status());
            foreach (Guid r in rows)
            {
                Sql("UPDATE tblRequestPardakhtDetail SET GPardakhtId = @p WHERE RequestPardakhtDetailId = @r", new { p = Guid.NewGuid(), r });
                // Expected 0 while no row is paid, 1 once the first row has a GPardakhtId, and 2
                // when both rows have one.
                Assert.Equal(r == rows[0] ? 1 : 2, Status());
            }
        }
    }
}
