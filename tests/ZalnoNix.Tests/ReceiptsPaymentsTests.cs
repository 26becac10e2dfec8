/*
 * Tests the receipt (Daryaft) and payment (Pardakht) business classes end to end. Each save writes
 * the document, its parts (cash, bank deposit, card readers, cheques, deductions, loyalty and gift
 * cards, instalments, payment requests) and an accounting voucher in tblSanad. The tests then
 * compare the voucher rows, the read-back model and raw table counts. Helpers seed prerequisite
 * rows with raw SQL and build each document with one customer detail line for the full price. As a
 * result, receipt vouchers credit the customer and debit each part, while payment vouchers debit
 * the customer and credit each part.
 */
using BuyAndSale.Entity;
using DPA.CRMModel;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    public class ReceiptsPaymentsTests : DatabaseTest
    {
        public ReceiptsPaymentsTests(DatabaseFixture f) : base(f) { }

        /// <summary>
        /// OperKind codes stamped on every receipt and payment, and on their cheques and
        /// deductions, in these tests.
        /// </summary>
        private const byte DaryaftKind = 100, PardakhtKind = 101;
        private static readonly Guid User = Guid.NewGuid();
        /// <summary>
        /// Shared account ids let expected voucher rows be written as literal tuples. Cheque rows
        /// land on ChequeAcc, which NewCash stores as the cash box's GAccDarID.
        /// </summary>
        private static readonly Guid CashAcc = Guid.NewGuid(), ChequeAcc = Guid.NewGuid(), ReaderAcc = Guid.NewGuid(), Customer = Guid.NewGuid(), CustomerAcc = Guid.NewGuid();

        /// <summary>
        /// Inserts a cash box and stores the returned id back into the model, because receipts and
        /// cheques later refer to it by GCashID.
        /// </summary>
        private static CashModel NewCash()
        {
            CashModel c = new CashModel { CashName = "صندوق", GAccID = CashAcc, GTafzilID = Guid.NewGuid(), GAccDarID = ChequeAcc };
            c.GCashID = new CashBLL().Insert(c);
            return c;
        }

        /// <summary>
        /// Seeds a bank account row directly with YearMonth 0. Its GBankID becomes the bank row's
        /// account in vouchers, and its GAccSubDetailID4 appears as the sub-detail on paid-cheque
        /// rows.
        /// </summary>
        private static AccountNoModel NewAccount()
        {
            AccountNoModel a = new AccountNoModel { GAccountId = Guid.NewGuid(), GBankID = Guid.NewGuid(), GBankSubDetailID4 = Guid.NewGuid(), GAccSubDetailID4 = Guid.NewGuid() };
            Sql("INSERT INTO tblAccountNo (GAccountID, AccountNo, GBankID, GBankSubDetailID4, GAccSubDetailID4, YearMonth, Ask56) VALUES (@GAccountID, '0101', @GBankID, @GBankSubDetailID4, @GAccSubDetailID4, 0, 0)", a);
            return a;
        }

        private static List<SaleFactorGhestModel> NoSale() => new List<SaleFactorGhestModel>();

        private static List<CRMFactorGhestModel> NoCrm() => new List<CRMFactorGhestModel>();

        /// <summary>
        /// Saves a receipt with all four instalment lists empty, so no sale or CRM instalments are
        /// touched.
        /// </summary>
        private static Guid Save(DaryaftModel d) => new DaryaftBLL().InsertUpdateBargeDaryaft(d, NoSale(), NoSale(), NoCrm(), NoCrm());

        /// <summary>
        /// The caller passes a table name plus its WHERE clause, which is appended after "SELECT
        /// COUNT(*) FROM ".
        /// </summary>
        private static long Count(string sql, object args) => Convert.ToInt64(Value("SELECT COUNT(*) FROM " + sql, args));

        /// <summary>
        /// Finds the non-deleted voucher for a document id and reloads it through SanadData.Select
        /// to get its rows. It returns null when there is none and throws if there is more than
        /// one.
        /// </summary>
        private static SanadModel Voucher(Guid operId) =>
            DbHelper.Select<SanadModel>("SELECT * FROM tblSanad WHERE GOperID = @operId AND IsDeleted = 0", new { operId }, null, null, "").Select(s => SanadData.Select(s.GSanadID)).SingleOrDefault();

        /// <summary>
        /// Sorts voucher rows by debit, then credit, then account, so the expected arrays do not
        /// depend on database row order. For example, the customer credit row (debit 0) always
        /// sorts first.
        /// </summary>
        private static (Guid, decimal, decimal)[] Rows(SanadModel s) => s.lstSanadrad.Select(r => (r.GAccID, r.Debit, r.Credit)).OrderBy(r => r.Item2).ThenBy(r => r.Item3).ThenBy(r => r.Item1).ToArray();

        /// <summary>
        /// Builds a receipt dated year + "/02/10" (1401 gives "1401/02/10") whose single detail
        /// line credits the customer for the whole price.
        /// </summary>
        private static DaryaftModel NewDaryaft(decimal price, int year, string no = "1") => new DaryaftModel
        {
            DaryaftNo = no, AtfNo = "", DaryaftDate = year + "/02/10", Description = "", FinancialYear = year, OperKind = DaryaftKind, TotPrice = price, CreatedBy = User,
            lstDaryaftDetail = { new DaryaftDetailModel { GAccID = CustomerAcc, GTafzilID = Customer, Price = price, pDescription = "" } }
        };

        /// <summary>
        /// Builds a received cheque in status "1" tied to the given cash box, with its amount and
        /// number.
        /// </summary>
        private static ChkdModel NewChkd(CashModel cash, string no, decimal price) => new ChkdModel
        {
            CheckNo = no, SarDate = "1403/05/01", CheckPrice = price, OperKind = DaryaftKind, CheckStatus = "1", GCashID = cash.GCashID, Cash = cash, DaryaftTypeCode = 1
        };

        [Fact]
        public void Daryaft_SaveWithAllPartsReadListEditAndDeleteWithVoucher()
        {
            DaryaftBLL bll = new DaryaftBLL();
            CashModel cash = NewCash();
            AccountNoModel account = NewAccount();
            Guid reader = Guid.NewGuid(), loyalAcc = Guid.NewGuid(), giftAcc = Guid.NewGuid(), kasrAcc = Guid.NewGuid(), otherAcc = Guid.NewGuid();
            Sql("INSERT INTO tblSubDetailGroup (GSubDetailID, GDetailID, SubDetailCode, SubDetailName) VALUES (@Customer, @Customer, '1001', 'مشتری')", new { Customer });
            // The card reader points at ReaderAcc, which is where its voucher row is expected to
            // land.
            Sql("INSERT INTO tblKartkhan (GKartkhanID, KartkhanName, TerminalNo, GAccountID, GAccID) VALUES (@reader, 'کارتخوان', 'T1', @GAccountId, @ReaderAcc)", new { reader, account.GAccountId, ReaderAcc });

            DaryaftModel d = NewDaryaft(1230, 1401);
            d.GCashID = cash.GCashID; d.Cash = cash; d.CashPrice = 100;
            d.GBankID = account.GAccountId; d.accountNo = account; d.FishNo = "55"; d.FishPrice = 200;
            // Setting OtherGAccID with no OtherPrice puts the unassigned remainder on that
            // account. The parts total 100 cash + 200 bank + 300 cards + 400 cheque + 40 deduction
            // + 50 loyalty + 60 gift = 1150, so otherAcc is expected to take 1230 − 1150 = 80.
            d.OtherGAccID = otherAcc;
            d.lstDaryaftKartKhan.Add(new DaryaftKartKhanModel { GKartKhanID = reader, KartkhanPrice = 100, TransNo = "1" });
            d.lstDaryaftKartKhan.Add(new DaryaftKartKhanModel { GKartKhanID = reader, KartkhanPrice = 200, TransNo = "2" });
            ChkdModel chkd = NewChkd(cash, "777", 400);
            d.lstChkd.Add(chkd); d.lstChkd_All.Add(chkd);
            d.lstKasrDetail.Add(new KasrDetailModel { OperKindID = DaryaftKind, GAccID = kasrAcc, Price = 40, Description = "کارمزد" });
            d.LoyalCardex = new LoyalKardexModel { CustomerLoyalCardID = Guid.NewGuid(), OperKind = DaryaftKind, FinancialYear = 1401, LoyalPriceSadere = 30, WalletPriceSadere = 20, GLoyalPayAccID = loyalAcc };
            d.LstGiftKardex.Add(new GiftKardexModel { OperKind = DaryaftKind, GiftCardNo = "G1", SaderePrice = 60, GGiftPayAccID = giftAcc });

            Guid id = Save(d);

            SanadModel sanad = Voucher(id);
            // Both card-reader lines (100 and 200) are expected as one 300 row on ReaderAcc.
            Assert.Equal(new[]
            {
                (CustomerAcc, 0m, 1230m), (kasrAcc, 40m, 0m), (loyalAcc, 50m, 0m), (giftAcc, 60m, 0m), (otherAcc, 80m, 0m), (CashAcc, 100m, 0m), (account.GBankID, 200m, 0m),
                (ReaderAcc, 300m, 0m), (ChequeAcc, 400m, 0m)
            }, Rows(sanad));

            DaryaftModel read = bll.Select(new DaryaftModel { GDaryaftID = id });
            Assert.Equal((sanad.GSanadID, sanad.SanadNo, 1230m, account.GBankID), (read.GSanadID, read.SanadNo, read.TotPrice, read.accountNo.GBankID));
            // TafzilName comes from the tblSubDetailGroup row seeded above for the customer.
            Assert.Equal(("مشتری", 1230m), (read.lstDaryaftDetail.Single().TafzilName, read.lstDaryaftDetail.Single().Price));
            Assert.Equal(new[] { ("T1", 100m), ("T1", 200m) }, read.lstDaryaftKartKhan.Select(k => (k.TerminalNo, k.KartkhanPrice)));
            Assert.Equal(("777", id), (read.lstChkd.Single().CheckNo, read.lstChkd.Single().GOperID));
            // The loyalty TotalPrice of 50 is LoyalPriceSadere 30 plus WalletPriceSadere 20, and
            // LkDesc is built from the receipt number.
            Assert.Equal((40m, 50m, "دریافت شماره 1 عطف ", 60m), (read.lstKasrDetail.Single().Price, read.LoyalCardex.TotalPrice, read.LoyalCardex.LkDesc, read.LstGiftKardex.Single().SaderePrice));

            Assert.Contains(bll.SelectAllForGrid(1401, User), r => r.GDaryaftID == id && r.SanadNo == sanad.SanadNo);
            Assert.Empty(bll.SelectAllForGrid(1399, User));
            Assert.Equal(id, bll.SelectByDaryaftIDForGrid(id, DaryaftKind).GDaryaftID);
            // SelectMaxNo returns the next number: "2" for 1401, where receipt 1 exists, and "1"
            // for a year with no receipts.
            Assert.Equal(("2", "1"), (bll.SelectMaxNo("0", 1401), bll.SelectMaxNo("0", 1399)));

            // The edit sets cash to 400 and bank to 0 and empties cards, gifts, deductions and
            // loyalty. The old cheque goes into lstDeletedChkd and is replaced by an 830 cheque.
            // Since 400 + 830 = 1230, no remainder row is expected on otherAcc.
            read.Cash = cash; read.accountNo = account; read.CashPrice = 400; read.FishPrice = 0; read.lstDaryaftKartKhan.Clear(); read.LstGiftKardex.Clear(); read.lstKasrDetail.Clear();
            read.LoyalCardex = new LoyalKardexModel();
            read.lstDeletedChkd.Add(read.lstChkd[0]);
            read.lstChkd = read.lstChkd_All = new List<ChkdModel> { NewChkd(cash, "778", 830) };
            Save(read);
            SanadModel edited = Voucher(id);
            // Editing keeps the same voucher id and number, so the voucher is rewritten in place.
            Assert.Equal((sanad.GSanadID, sanad.SanadNo), (edited.GSanadID, edited.SanadNo));
            Assert.Equal(new[] { (CustomerAcc, 0m, 1230m), (CashAcc, 400m, 0m), (ChequeAcc, 830m, 0m) }, Rows(edited));
            read = bll.Select(read);
            Assert.Equal(("778", 0, 0m), (string.Join(",", read.lstChkd.Select(c => c.CheckNo)), read.lstDaryaftKartKhan.Count, read.LoyalCardex.TotalPrice));

            bll.Delete(read, NoSale(), NoCrm(), User);
            Assert.Null(bll.Select(read));
            Assert.Null(Voucher(id));
            // Each fragment is completed with " = @id" and passed to Count, checking that delete
            // removes every child table's rows for the receipt.
            foreach (string table in new[] { "tblDaryaftDetail WHERE GDaryaftID", "tblChkd WHERE GOperID", "tblKasrDetail WHERE GPardakhtDaryaftID", "tblLoyalKardex WHERE GOperID" })
                Assert.Equal(0L, Count(table + " = @id", new { id }));
        }

        [Fact]
        public void Daryaft_InstalmentsSettledAndPutBackOnDelete()
        {
            DaryaftBLL bll = new DaryaftBLL();
            Guid factor = Guid.NewGuid(), service = Guid.NewGuid(), ghest1 = Guid.NewGuid(), ghest2 = Guid.NewGuid(), crmId = Guid.NewGuid();
            // A factory returns fresh instalment models on each call, so the save and the delete
            // each get their own list.
            Func<List<SaleFactorGhestModel>> ghests = () => new List<SaleFactorGhestModel>
            {
                new SaleFactorGhestModel { GSaleFactorGhestID = ghest1, GSaleFactorMasterID = factor, GhestNo = 1, GhestPrice = 600, ShPayDate = "" },
                new SaleFactorGhestModel { GSaleFactorGhestID = ghest2, GSaleFactorMasterID = factor, GhestNo = 2, GhestPrice = 700, ShPayDate = "" }
            };
            Func<CRMFactorGhestModel> crm = () => new CRMFactorGhestModel { GCRMFactorGhestID = crmId, GCRMFactorServiceID = service, GhestNo = 1, GhestPrice = 400 };
            // Seeds two unpaid sale instalments (600 and 700) and one unpaid CRM instalment (400).
            Sql("INSERT INTO tblSaleFactorGhest (GSaleFactorGhestID, GSaleFactorMasterID, GhestNo, GhestPrice, PayPrice) VALUES (@ghest1, @factor, 1, 600, 0), (@ghest2, @factor, 2, 700, 0)", new { ghest1, ghest2, factor });
            Sql("INSERT INTO tblCRMFactorGhest (GCRMFactorGhestID, GCRMFactorServiceID, GhestNo, GhestPrice, PayPrice) VALUES (@crmId, @service, 1, 400, 0)", new { crmId, service });
            // Reads the factor's instalment rows, ordered by GhestNo and then by PayPrice
            // descending, as comparable tuples.
            Func<object[]> sale = () => DbHelper.Select<SaleFactorGhestModel>("SELECT * FROM tblSaleFactorGhest WHERE GSaleFactorMasterID = @factor ORDER BY GhestNo, PayPrice DESC", new { factor }, null, null, "")
                .Select(g => (object)(g.GhestPrice, g.PayPrice, g.GDaryaftID, g.ShPayDate)).ToArray();
            Func<object> crmRow = () => DbHelper.Select<CRMFactorGhestModel>("SELECT * FROM tblCRMFactorGhest WHERE GCRMFactorServiceID = @service", new { service }, null, null, "")
                .Select(c => (c.PayPrice, c.GDaryaftID, c.PayDate)).Single();

            // A 1000 receipt settles instalments in GhestNo order. Instalment 1 is paid in full
            // (600). Instalment 2 gets the remaining 400 and is expected to be split into a paid
            // 400 row and an unpaid 300 row, as asserted below.
            Guid id = bll.InsertUpdateBargeDaryaft(NewDaryaft(1000, 1403), NoSale(), ghests(), NoCrm(), new List<CRMFactorGhestModel> { crm() });
            DaryaftModel noCard = NewDaryaft(300, 1403, "2");
            // This second receipt has no loyalty card and no instalments, so it is the only one
            // expected from SelectForTasvie.
            noCard.LoyalCardex = null;
            Guid other = Save(noCard);
            Assert.Equal(new object[] { (600m, 600m, id, "1403/02/10"), (400m, 400m, id, "1403/02/10"), (300m, 0m, Guid.Empty, "") }, sale());
            Assert.Equal((400m, id, new DateTime(2024, 4, 29)), crmRow());
            Assert.Equal(new[] { other }, bll.SelectForTasvie(1403).Select(r => r.GDaryaftID));

            // Deleting the receipt is expected to merge the split row back into one 700 instalment
            // and clear PayPrice, GDaryaftID and ShPayDate. The CRM instalment's PayDate becomes
            // DateTime.MinValue.
            bll.Delete(bll.Select(new DaryaftModel { GDaryaftID = id }), ghests(), new List<CRMFactorGhestModel> { crm() }, User);
            Assert.Equal(new object[] { (600m, 0m, Guid.Empty, ""), (700m, 0m, Guid.Empty, "") }, sale());
            Assert.Equal((0m, Guid.Empty, DateTime.MinValue), crmRow());
        }

        [Fact]
        public void Daryaft_WithIdFromTabletOfflineAndTransfer()
        {
            DaryaftBLL bll = new DaryaftBLL();
            CashModel cash = NewCash();
            AccountNoModel account = NewAccount();
            Guid otherAcc = Guid.NewGuid();

            DaryaftModel withId = NewDaryaft(900, 1404, "10");
            withId.GDaryaftID = Guid.NewGuid();
            withId.GCashID = cash.GCashID; withId.CashPrice = 500; withId.GBankID = account.GAccountId; withId.FishPrice = 300; withId.OtherGAccID = otherAcc; withId.OtherPrice = 100;
            // InsertWithId keeps the caller's GDaryaftID and returns it. Its voucher is 500 cash +
            // 300 bank + 100 explicit OtherPrice = 900.
            Assert.Equal(withId.GDaryaftID, bll.InsertWithId(withId));
            Assert.Equal(new[] { (CustomerAcc, 0m, 900m), (otherAcc, 100m, 0m), (account.GBankID, 300m, 0m), (CashAcc, 500m, 0m) }, Rows(Voucher(withId.GDaryaftID)));

            DaryaftModel tablet = NewDaryaft(600, 1404, "11");
            tablet.GDaryaftID = Guid.NewGuid();
            tablet.GCashID = cash.GCashID; tablet.Cash = cash; tablet.CashPrice = 200;
            ChkdModel chkd = NewChkd(cash, "9", 350);
            tablet.lstChkd.Add(chkd); tablet.lstChkd_All.Add(chkd);
            tablet.lstKasrDetail.Add(new KasrDetailModel { OperKindID = DaryaftKind, GAccID = otherAcc, Price = 50 });
            Assert.Equal(tablet.GDaryaftID, bll.InsertDaryaftFromTablet(tablet));
            // The tablet receipt's voucher is expected as 200 cash + 350 cheque + 50 deduction =
            // 600.
            Assert.Equal(new[] { (CustomerAcc, 0m, 600m), (otherAcc, 50m, 0m), (CashAcc, 200m, 0m), (ChequeAcc, 350m, 0m) }, Rows(Voucher(tablet.GDaryaftID)));

            DaryaftModel offline = NewDaryaft(250, 1404, "T-5");
            offline.GDaryaftID = Guid.NewGuid();
            offline.Cash = cash; offline.CashPrice = 250;
            Assert.True(bll.InsertUpdate(offline, Guid.Empty, Guid.Empty));
            DaryaftModel read = bll.Select(offline);
            // The offline save moves the given number "T-5" into AtfNo and assigns the next number
            // for 1404 padded to ten digits. Receipts "10" and "11" already exist, so that number
            // is "0000000012".
            Assert.Equal(("0000000012", "T-5", true), (read.DaryaftNo, read.AtfNo, read.IsOffline));
            Assert.Equal(new[] { (CustomerAcc, 0m, 250m), (CashAcc, 250m, 0m) }, Rows(read.sanad));
            read.Cash = cash; read.CashPrice = 150; read.OtherGAccID = otherAcc;
            // Saving again with the same id updates the receipt: 150 cash plus a 100 remainder on
            // otherAcc still makes 250.
            Assert.True(bll.InsertUpdate(read, Guid.Empty, Guid.Empty));
            Assert.Equal(new[] { (CustomerAcc, 0m, 250m), (otherAcc, 100m, 0m), (CashAcc, 150m, 0m) }, Rows(Voucher(offline.GDaryaftID)));

            string db = OtherDatabase();
            DaryaftModel elsewhere = NewDaryaft(70, 1404, "T-6");
            elsewhere.GDaryaftID = Guid.NewGuid(); elsewhere.Cash = cash; elsewhere.CashPrice = 70; elsewhere.LoyalCardex = null;
            Assert.True(bll.InsertUpdate(elsewhere, Guid.Empty, Guid.Empty, db));
            // A second save of the same id into the other database must not add a receipt, since
            // its number stays "0000000001".
            Assert.True(bll.InsertUpdate(elsewhere, Guid.Empty, Guid.Empty, db));
            Assert.Equal(("0000000001", "T-6"), (bll.Select(elsewhere, db).DaryaftNo, bll.Select(elsewhere, db).AtfNo));
            SanadData.Delete(read.GSanadID, User);

            List<DaryaftModel> toSend = bll.SelectAllForTransfer(1404, 0);
            // Three receipts exist in year 1404 in the main database (with-id, tablet and
            // offline), and all are expected with sent status 0.
            Assert.Equal(3, toSend.Count);
            DaryaftModel sent = toSend.Single(r => r.GDaryaftID == tablet.GDaryaftID);
            // A transfer row is expected to carry its cheques, its four voucher rows and its cash
            // box.
            Assert.Equal((1, 4, cash.GCashID), (sent.lstChkd.Count, sent.sanad.lstSanadrad.Count, sent.Cash.GCashID));
            bll.UpdateSentStatus(sent, 1);
            // After marking the tablet receipt as status 1, it is the only one listed under status
            // 1.
            Assert.Equal(new[] { tablet.GDaryaftID }, bll.SelectAllForTransfer(1404, 1).Select(r => r.GDaryaftID));
        }

        /// <summary>
        /// Seeds a blank cheque leaf in status "0" for the account, writing CheckSerial into both
        /// SerialId and CheckSerial. The model's SerialId is then set to match.
        /// </summary>
        private static CheckDetailModel NewLeaf(AccountNoModel account, int serial)
        {
            CheckDetailModel leaf = new CheckDetailModel { GSerialId = Guid.NewGuid(), CheckSerial = serial, GAccountId = account.GAccountId };
            Sql("INSERT INTO tblCheckDetail (GSerialId, SerialId, CheckSerial, GAccountId, CheckPrice, CheckStatus, OperKind, CurrencyRate, CurrencyPrice, CreateManualy, PardakhtTypeCode) " +
                "VALUES (@GSerialId, @CheckSerial, @CheckSerial, @GAccountId, 0, '0', 0, 0, 0, 0, 0)", leaf);
            leaf.SerialId = serial;
            return leaf;
        }

        /// <summary>
        /// Builds a payment dated year + "/03/01" whose single detail line debits the customer for
        /// the whole price.
        /// </summary>
        private static PardakhtModel NewPardakht(decimal price, int year, bool request = false) => new PardakhtModel
        {
            PardakhtNo = "1", AtfNo = "", PardakhtDate = year + "/03/01", Description = "", FinancialYear = year, OperKind = PardakhtKind, IsRequest = request, CreatedBy = User,
            lstPardakhtDetail = { new PardakhtDetailModel { GAccID = CustomerAcc, GTafzilID = Customer, Price = price, pDescription = "" } }
        };

        [Fact]
        public void Pardakht_SaveWithAllPartsReadListAndDeleteWithVoucher()
        {
            PardakhtBLL bll = new PardakhtBLL();
            CashModel cash = NewCash();
            AccountNoModel account = NewAccount();
            Guid payable = Guid.NewGuid(), kasrAcc = Guid.NewGuid(), giftAcc = Guid.NewGuid(), otherAcc = Guid.NewGuid();

            DaryaftModel d = NewDaryaft(700, 1405);
            d.lstChkd.Add(NewChkd(cash, "555", 700)); d.lstChkd_All.AddRange(d.lstChkd);
            Guid daryaft = Save(d);
            // Moves the received cheque into tblTransChkd so it can be spent. Its status is then
            // set to "8" on the model to pass it on in the payment.
            Sql("INSERT INTO tblTransChkd (GTransChkdID, GChkdID, RowId, OperKind, FinancialYear, CheckStatus) SELECT @id, GChkdID, 1, 0, 1405, '1' FROM tblChkd WHERE GOperID = @daryaft", new { id = Guid.NewGuid(), daryaft });
            ChkdModel received = ChkdDAL.SelectByOperID(daryaft).Single();
            received.Cash = cash;
            received.CheckStatus = "8";

            PardakhtModel p = NewPardakht(2000, 1405);
            p.GCashID = cash.GCashID; p.cash = cash; p.CashPrice = 100;
            p.GBankID = account.GAccountId; p.accountNo = account; p.BankPrice = 200; p.PeygiriNo = "88";
            p.OtherGAccID = otherAcc;
            CheckDetailModel leaf = NewLeaf(account, 1001);
            leaf.CheckDate = "1403/06/01"; leaf.CheckPrice = 500; leaf.PardakhtTypeCode = 1; leaf.GAccID = payable;
            p.lstCheckDetail.Add(leaf); p.lstAllCheckDetail.Add(leaf);
            p.lstChkd.Add(received); p.lstChkd_ALL.Add(received);
            p.lstKasrDetail.Add(new KasrDetailModel { OperKindID = PardakhtKind, GAccID = kasrAcc, Price = 80 });
            // The parts total 100 cash + 200 bank + 500 leaf + 700 passed cheque + 80 deduction +
            // 120 gift = 1700, so otherAcc is expected to take 2000 − 1700 = 300.
            p.LstGiftKardex.Add(new GiftKardexModel { GiftUnitPrice = 120, GGiftPayAccID = giftAcc });

            Guid id = bll.InsertUpdateBargePardakht(p, Guid.Empty, Guid.Empty);
            SanadModel sanad = Voucher(id);
            Assert.Equal(new[]
            {
                (kasrAcc, 0m, 80m), (CashAcc, 0m, 100m), (giftAcc, 0m, 120m), (account.GBankID, 0m, 200m), (otherAcc, 0m, 300m), (payable, 0m, 500m), (ChequeAcc, 0m, 700m), (CustomerAcc, 2000m, 0m)
            }, Rows(sanad));
            // The issued cheque's voucher row takes the bank account's GAccSubDetailID4 as its
            // sub-detail.
            Assert.Equal(account.GAccSubDetailID4, sanad.lstSanadrad.Single(r => r.GAccID == payable).GSubDetailID);

            PardakhtModel read = bll.Select(new PardakhtModel { GPardakhtID = id });
            Assert.Equal((sanad.SanadNo, 2000m, account.GBankID, 80m), (read.SanadNo, read.lstPardakhtDetail.Single().Price, read.accountNo.GBankID, read.lstKasrDetail.Single().Price));
            // The issued leaf becomes status "1" owned by this payment. The passed cheque keeps
            // status "8" and gets this payment as its GParID.
            Assert.Equal(("1", id, "555", id, "8"), (read.lstCheckDetail.Single().CheckStatus, read.lstCheckDetail.Single().GOperID, read.lstChkd.Single().CheckNo, read.lstChkd.Single().GParID, read.lstChkd.Single().CheckStatus));

            Assert.Contains(bll.SelectAll(), r => r.GPardakhtID == id);
            Assert.Equal("555", bll.SelectAllForTransfer(1405, 0).Single().lstChkd.Single().CheckNo);
            Assert.Equal(new[] { id }, bll.SelectAllByOperKind_FinancialYear(1405, User).Select(r => r.GPardakhtID));
            System.Data.DataRow row = bll.SelectAllByOperKind_FinancialYearDataSet(PardakhtKind, 1405).Tables[0].Rows.Cast<System.Data.DataRow>().Single();
            // SelectMaxNo("000000", 1405) is expected to return "2", since payment number 1 exists
            // in 1405.
            Assert.Equal((sanad.SanadNo, 2000m, sanad.SanadNo, "2"), ((string)row["SanadNo"], Convert.ToDecimal(row["Price"]), bll.SelectByPardakhtIDForGrid(id).SanadNo, bll.SelectMaxNo("000000", 1405)));

            bll.Delete(read, User);
            Assert.Null(bll.Select(read));
            Assert.Null(Voucher(id));
            // Delete is expected to hand the passed cheque back (GParID empty, status "1"), return
            // the leaf to blank status "0" and remove the payment's tblTransChkd rows.
            ChkdModel back = ChkdDAL.SelectByOperID(daryaft).Single();
            Assert.Equal((Guid.Empty, "1"), (back.GParID, back.CheckStatus));
            Assert.Equal(("0", 0L), ((string)Value("SELECT CheckStatus FROM tblCheckDetail WHERE GSerialId = @GSerialId", leaf), Count("tblTransChkd WHERE GOperId = @id", new { id })));
        }

        /// <summary>
        /// Counts, for one payment, its issued gift cards, gift kardex rows and request links, in
        /// that order.
        /// </summary>
        private static (long, long, long) Counts(Guid id) => (Count("tblCustomerGiftCard WHERE GOperID = @id", new { id }),
            Count("tblGiftKardex WHERE GOperID = @id", new { id }), Count("tblPardakhtToRequest WHERE GPardakhtId = @id", new { id }));

        [Fact]
        public void Pardakht_InsertUpdateIssuesGiftCardsAndSettlesRequests()
        {
            PardakhtBLL bll = new PardakhtBLL();
            CashModel cash = NewCash();
            Guid giftAcc = Guid.NewGuid(), request = Guid.NewGuid(), requestRow = Guid.NewGuid();
            Sql("INSERT INTO tblRequestPardakhtDetail (RequestPardakhtDetailId, RequestPardakhtId, Price, Status) VALUES (@requestRow, @request, 1000, 0)", new { requestRow, request });

            PardakhtModel p = NewPardakht(1500, 1406);
            p.GPardakhtID = Guid.NewGuid();
            p.PardakhtNo = "M-1";
            p.cash = cash; p.GCashID = cash.GCashID; p.CashPrice = 900;
            p.LstPardakhtToRequest.Add(new PardakhtToRequestModel { RequestPardakhtDetailId = requestRow });
            p.LstGiftKardex.Add(new GiftKardexModel { OperKind = PardakhtKind, GiftCardNo = "C-1", GiftUnitPrice = 100, SaderePrice = 100, GGiftPayAccID = giftAcc, OperDate = "1403/03/01" });
            AccountNoModel monthly = NewAccount();
            Guid yearMonth = Guid.NewGuid(), payable = Guid.NewGuid();
            // Turns on YearMonth for this account and seeds the year-month detail group
            // (GroupTypeCode 7). This makes the issued cheque rows carry a month sub-detail.
            Sql("UPDATE tblAccountNo SET YearMonth = 1 WHERE GAccountID = @GAccountId", monthly);
            Sql("INSERT INTO tblDetailGroup (GDetailID, DetailName, GroupTypeCode) VALUES (@yearMonth, 'سال و ماه', 7)", new { yearMonth });
            // Leaf 2003 is added before leaf 2002, so the second save below deletes leaf 2003.
            foreach ((int serial, string date, double price) in new[] { (2003, "1406/05/13", 203d), (2002, "1406/05/12", 202d) })
            {
                CheckDetailModel leaf = NewLeaf(monthly, serial);
                leaf.CheckDate = date; leaf.CheckPrice = price; leaf.PardakhtTypeCode = 1; leaf.GAccID = payable;
                p.lstCheckDetail.Add(leaf); p.lstAllCheckDetail.Add(leaf);
            }
            Assert.True(bll.InsertUpdate(p, Guid.Empty, Guid.Empty, Guid.Empty));

            PardakhtModel read = bll.Select(p);
            // As with offline receipts, the given "M-1" moves to AtfNo and the payment gets the
            // first padded number for 1406.
            Assert.Equal(("0000000001", "M-1"), (read.PardakhtNo, read.AtfNo));
            Assert.Equal(new[] { (giftAcc, 0m, 100m), (payable, 0m, 202m), (payable, 0m, 203m), (CashAcc, 0m, 900m), (CustomerAcc, 1500m, 0m) }, Rows(read.sanad));
            // The request detail row is expected to be stamped with this payment's id.
            Assert.Equal(p.GPardakhtID, DbHelper.ConvertTo(Value("SELECT GPardakhtId FROM tblRequestPardakhtDetail WHERE RequestPardakhtDetailId = @requestRow", new { requestRow }), typeof(Guid)));
            Assert.Equal(("C-1", 100m, 1L), (read.LstGiftKardex.Single().GiftCardNo, read.LstGiftKardex.Single().GiftUnitPrice, Count("tblCustomerGiftCard WHERE GOperID = @GPardakhtID", p)));
            Guid month = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(yearMonth, "140605");
            // Both cheque dates fall in month 1406/05, so both payable rows map to the sub-detail
            // with code "140605".
            Assert.Equal(new[] { month, month }, read.sanad.lstSanadrad.Where(r => r.GAccID == payable).Select(r => r.GSubDetailID5));

            read.cash = cash;
            read.LstPardakhtToRequest.Add(new PardakhtToRequestModel { RequestPardakhtDetailId = requestRow });
            read.lstDeletedCheckDetail.Add(read.lstCheckDetail[0]);
            read.lstCheckDetail.RemoveAt(0);
            Assert.True(bll.InsertUpdate(read, Guid.Empty, Guid.Empty, Guid.Empty));
            // Re-adding the same request and saving again must keep the number and leave exactly
            // one gift card, one kardex row and one request link.
            Assert.Equal(("0000000001", (1L, 1L, 1L)), (bll.Select(p).PardakhtNo, Counts(p.GPardakhtID)));
            // The removed leaf is expected to return to blank status "0", leaving one cheque on
            // the payment.
            Assert.Equal(("0", 1), ((string)Value("SELECT CheckStatus FROM tblCheckDetail WHERE GSerialId = @GSerialId", read.lstDeletedCheckDetail[0]), bll.Select(p).lstCheckDetail.Count));

            bll.Delete(bll.Select(p), User);
            Assert.Equal((0L, 0L, 0L), Counts(p.GPardakhtID));
        }

        [Fact]
        public void Pardakht_RequestsListedReadAndMergedIntoOne()
        {
            PardakhtBLL bll = new PardakhtBLL();
            Guid kasrAcc = Guid.NewGuid(), row1 = Guid.NewGuid(), row2 = Guid.NewGuid();
            // Each request detail row uses its own id as its RequestPardakhtId.
            Sql("INSERT INTO tblRequestPardakhtDetail (RequestPardakhtDetailId, RequestPardakhtId, Price, Status) VALUES (@row1, @row1, 100, 0), (@row2, @row2, 200, 0)", new { row1, row2 });
            PardakhtModel a = NewPardakht(100, 1407, true), b = NewPardakht(200, 1407, true);
            a.LstPardakhtToRequest.Add(new PardakhtToRequestModel { RequestPardakhtDetailId = row1 });
            b.LstPardakhtToRequest.Add(new PardakhtToRequestModel { RequestPardakhtDetailId = row2 });
            b.lstKasrDetail.Add(new KasrDetailModel { OperKindID = PardakhtKind, GAccID = kasrAcc, Price = 20 });
            a.GPardakhtID = bll.InsertUpdateBargePardakht(a, Guid.Empty, Guid.Empty);
            b.GPardakhtID = bll.InsertUpdateBargePardakht(b, Guid.Empty, Guid.Empty);
            // Payments saved with IsRequest true are expected to get no voucher.
            Assert.Null(Voucher(a.GPardakhtID));

            Assert.Equal((2, 200m), (bll.SelectAllRequest(1407).Count, bll.SelectRequest(b).lstPardakhtDetail.Single().Price));

            // Merging folds b into a. Only a is expected to remain as a request, carrying both
            // detail lines ("200,100"), b's 20 deduction, and both request rows and links.
            bll.EdghamPardakhtRequest(a, new List<PardakhtModel> { a, b });
            Assert.Equal(new[] { a.GPardakhtID }, bll.SelectAllRequest(1407).Select(r => r.GPardakhtID));
            Assert.Equal(("200,100", 20m, 2L, 2L), (string.Join(",", bll.SelectRequest(a).lstPardakhtDetail.Select(r => r.Price.ToString("0"))), KasrDetailDAL.SelectByParDarID(a.GPardakhtID, PardakhtKind).Single().Price,
                Count("tblRequestPardakhtDetail WHERE GPardakhtId = @GPardakhtID", a), Count("tblPardakhtToRequest WHERE GPardakhtId = @GPardakhtID", a)));
        }

        [Fact]
        public void ApprovedVoucher_RefusesChangeAndDeleteOfReceiptAndPayment()
        {
            CashModel cash = NewCash();
            DaryaftBLL daryaftBll = new DaryaftBLL();
            DaryaftModel d = NewDaryaft(100, 1400);
            d.Cash = cash; d.CashPrice = 100;
            Guid daryaft = Save(d);
            PardakhtBLL pardakhtBll = new PardakhtBLL();
            PardakhtModel p = NewPardakht(100, 1400);
            p.cash = cash; p.CashPrice = 100;
            Guid pardakht = pardakhtBll.InsertUpdateBargePardakht(p, Guid.Empty, Guid.Empty);
            // Setting Status to '1' on both vouchers is the state this test treats as approved.
            Sql("UPDATE tblSanad SET Status = '1' WHERE GOperID IN (@daryaft, @pardakht)", new { daryaft, pardakht });

            DaryaftModel dr = daryaftBll.Select(new DaryaftModel { GDaryaftID = daryaft });
            dr.Cash = cash; dr.CashPrice = 50;
            // Assert.Throws<Exception> requires the exact Exception type, not a subclass.
            Assert.Throws<Exception>(() => Save(dr));
            Assert.Throws<Exception>(() => daryaftBll.Delete(dr, NoSale(), NoCrm(), User));
            PardakhtModel pr = pardakhtBll.Select(new PardakhtModel { GPardakhtID = pardakht });
            pr.cash = cash; pr.CashPrice = 50;
            Assert.Throws<Exception>(() => pardakhtBll.InsertUpdateBargePardakht(pr, Guid.Empty, Guid.Empty));
            Assert.Throws<Exception>(() => pardakhtBll.Delete(pr, User));

            // The voucher rows, detail price and payment row must all be unchanged after the
            // refused edits and deletes.
            Assert.Equal(new[] { (CustomerAcc, 0m, 100m), (CashAcc, 100m, 0m) }, Rows(Voucher(daryaft)));
            Assert.Equal(100m, daryaftBll.Select(dr).lstDaryaftDetail.Single().Price);
            Assert.Equal(new[] { (CashAcc, 0m, 100m), (CustomerAcc, 100m, 0m) }, Rows(Voucher(pardakht)));
            Assert.NotNull(pardakhtBll.Select(pr));
        }
    }
}
