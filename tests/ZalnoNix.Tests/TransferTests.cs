/*
 * Tests TransferSanadBLL, which copies basic data, vouchers and the operation documents behind
 * vouchers from a source database to a destination database. Source data is created with DAL and
 * BLL calls and raw SQL that use the current global connection string. Destination data is written
 * and read through AtDst, which points that global string at the destination for one call and then
 * restores the source. The voucher tests follow a fixed order: TransferSanad copies the vouchers
 * first, and TransferSanad_Operation then copies the linked documents and sets each voucher's
 * operation kind and id.
 */
using System.Data.SqlClient;
using BuyAndSale.Entity;
using DPA.CRMModel;
using DORSANEX.CommonLibrary;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    // The source is the class's database; each test transfers into a fresh destination database of its own.
    public class TransferTests : DatabaseTest
    {
        /// <summary>
        /// Shared user id; used as CreatedBy and inserted into TUA_User by the basic-info test.
        /// </summary>
        private static readonly Guid User = Guid.NewGuid();
        private readonly string Src, Dst;
        private readonly TransferSanadBLL bll = new TransferSanadBLL();

        public TransferTests(DatabaseFixture f) : base(f)
        {
            // Src is kept so that AtDst can switch the global connection string back after each
            // destination call.
            Src = f.ConnectionString;
            Dst = new DatabaseFixture().ConnectionString;
        }

        /// <summary>
        /// With cs null, DbHelper runs on the default connection; otherwise it uses a new
        /// connection to cs. The properties of args supply the @ parameters by name.
        /// </summary>
        private static void Sql(string sql, object args = null, string cs = null) => DbHelper.Execute(sql, args, cs == null ? null : new SqlConnection(cs), null, "");

        // runs f on the destination database
        private T AtDst<T>(Func<T> f)
        {
            // The connection string is process-wide, so the finally block restores Src even when
            // an assertion inside f throws; otherwise every later call would run against the
            // destination.
            DorsanexConnectionManager.ConnectionString = Dst;
            try { return f(); }
            finally { DorsanexConnectionManager.ConnectionString = Src; }
        }

        /// <summary>
        /// Eight hex characters of a new Guid, so codes from different tests and runs do not clash;
        /// appending "9" gives a different nine-character code.
        /// </summary>
        private static string Code() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void TransferBasicInfo_CopiesChartDetailsPersonsAndUsers_AndListsCompaniesAndYears()
        {
            Guid acc = AccountCodeData.Insert(Code(), "صندوق", 0, 0, 0, 0, Guid.Empty, 1, true, Guid.Empty, 0, false, false);
            Guid group = DetailGroupData.Insert("اشخاص", "1000", "1999", "", 0, Guid.Empty);
            string subCode = Code();
            Guid sub = SubDetailGroupDAL.Insert(group, "علی رضایی", "", "1", subCode, 0, Guid.Empty);
            Guid cust = Guid.NewGuid(), link = Guid.NewGuid(), child = Guid.NewGuid();
            Sql("INSERT INTO tblCustomer (GCustomerID, CustomerID, CustNo, CustName, GSubDetailID, Status) VALUES (@cust, 1, @subCode, 'رضایی', @sub, '1')", new { cust, subCode, sub });
            Sql("INSERT INTO tblCoding2DetailGroup (GCoding2DetailGroupID, GAccID, GDetailID) VALUES (@link, @acc, @group)", new { link, acc, group });
            Sql("INSERT INTO TUA_User (GuCode, UserName) VALUES (@User, 'admin')", new { User });
            Sql("INSERT INTO TUA_ChildUser (GChildUserID, GuCode, ChildGuCode) VALUES (@child, @User, @User)", new { child, User });

            bll.TransferBasicInfo(User, Dst);
            // Transferring twice must not duplicate rows, and the Single checks below would fail
            // if it did.
            bll.TransferBasicInfo(User, Dst);

            AtDst(() =>
            {
                Assert.Equal("صندوق", AccountCodeData.Select(acc).AccName);
                Assert.Equal("اشخاص", DetailGroupData.Select(group).DetailName);
                Assert.Equal(subCode, SubDetailGroupDAL.SelectAll(User).Single(s => s.GSubDetailID == sub).SubDetailCode);
                Assert.Equal("رضایی", TblCustomerDAL.SelectAll(User, "3", 0, 0).Single(c => c.GCustomerID == cust).CustName);
                Assert.Equal((acc, group), AccountCodeData.SelectAllCoding2DetailGroup().Select(c => (c.GAccID, c.GDetailID)).Single());
                Assert.Equal("admin", UserAccessDAL.TUA_UserDAL.SelectAll().Single().UserName);
                Assert.Equal(child, UserAccessDAL.TUA_UserDAL.SelectAllChildUser().Single().GChildUserID);
                return 0;
            });

            // Companies and years exist only in the destination, written through the cs argument.
            Sql("INSERT INTO tblCompany (CompanyID, CompanyName) VALUES (1, 'مبدا'), (2, 'مقصد')", null, Dst);
            Sql("INSERT INTO tblYear (CompanyID, FinancialYear) VALUES (2, 1403), (2, 1402), (1, 1403)", null, Dst);
            // Company 1 is passed in and only the other company is returned, so SelectCompany
            // leaves out the id it is given.
            Assert.Equal(new[] { "مقصد" }, bll.SelectCompany(Dst, 1).Select(c => c.CompanyName));
            // Years are inserted as 1403, then 1402, for company 2 and come back ascending;
            // company 1's year is left out.
            Assert.Equal(new[] { 1402, 1403 }, bll.SelectYear(2, Dst).Select(y => y.FinancialYear));
        }

        [Fact]
        public void CanSendBasicInfo_ReportsCodesTheDestinationHasUnderOtherIds()
        {
            string accCode = Code(), subCode = Code();
            Guid group = DetailGroupData.Insert("اشخاص", "1000", "1999", "", 0, Guid.Empty);
            AccountCodeData.Insert(accCode, "صندوق", 0, 0, 0, 0, Guid.Empty, 1, true, Guid.Empty, 0, false, false);
            SubDetailGroupDAL.Insert(group, "علی", "", "1", subCode, 0, Guid.Empty);
            bll.TransferBasicInfo(User, Dst);
            // Even with no clashing codes the list has one entry; the check below shows that its
            // ECode is a fixed text rather than a code.
            Assert.Single(bll.CanSendBasicInfo(User, Dst));

            // Each Insert creates a new id, so the same code now exists in the destination under a
            // different id than in the source, which is what gets reported.
            AtDst(() => AccountCodeData.Insert(accCode + "9", "بانک", 0, 0, 0, 0, Guid.Empty, 1, true, Guid.Empty, 0, false, false));
            AccountCodeData.Insert(accCode + "9", "بانک منبع", 0, 0, 0, 0, Guid.Empty, 1, true, Guid.Empty, 0, false, false);
            // The group already reached the destination in the transfer above, so the sub-detail
            // there can refer to it.
            AtDst(() => SubDetailGroupDAL.Insert(group, "رضا", "", "1", subCode + "9", 0, Guid.Empty));
            SubDetailGroupDAL.Insert(group, "رضا منبع", "", "1", subCode + "9", 0, Guid.Empty);

            List<ErrorEntity> errors = bll.CanSendBasicInfo(User, Dst);
            Assert.Equal(new[] { "کد حساب", accCode + "9", subCode + "9" }, errors.Select(e => e.ECode));
            // EName tells which kind of code clashed: the account code first, then the sub-detail.
            Assert.Equal(new[] { "کدینگ حسابداری", "تفصیلی" }, errors.Skip(1).Select(e => e.EName));
        }

        /// <summary>
        /// Saves a balanced two-row voucher, with price as the debit on one random account and as
        /// the credit on another, into whichever database the connection string points at, and
        /// returns its id.
        /// </summary>
        private Guid Voucher(string date, decimal price)
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            return new Sanad().Save(new SanadModel
            {
                SanadDate = date, SanadDesc = "سند " + date, Status = "0", CreatedBy = User,
                lstSanadrad = new List<SanadradModel> { new SanadradModel { GAccID = a, Debit = price }, new SanadradModel { GAccID = b, Credit = price } }
            });
        }

        /// <summary>
        /// Reads every SanadradId in ascending order on the current connection.
        /// </summary>
        private static int[] RowIds() => DbHelper.SelectDataSet("SELECT SanadradId FROM tblSanadrad ORDER BY SanadradId", null, null, null, "").Tables[0].Rows
            .Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();

        [Fact]
        public void TransferSanad_CopiesChosenVouchersWithTheirRowsOnce()
        {
            // The destination gets its own voucher first, so its two rows take ids 1 and 2 before
            // any transfer.
            Guid own = AtDst(() => Voucher("1403/01/05", 10));
            Guid s1 = Voucher("1403/02/01", 500), s2 = Voucher("1403/02/02", 700);
            // The third voucher is never chosen, so it must not reach the destination.
            Voucher("1403/02/03", 900);
            List<SanadModel> chosen = new List<SanadModel> { new SanadModel { GSanadID = s1 }, new SanadModel { GSanadID = s2 } };

            Assert.Equal("تعداد 2 سند انتقال داده شد.", bll.TransferSanad(chosen, Dst));

            AtDst(() =>
            {
                Assert.Equal(new[] { own, s1, s2 }, SanadData.SelectAllByListID(DbHelper.InList(new[] { own, s1, s2 })).Select(s => s.GSanadID));
                // Each row of s2 has one side at 700 and the other at 0, so debit plus credit is
                // 700 for both.
                Assert.Equal(new[] { 700m, 700m }, SanadData.Select(s2).lstSanadrad.Select(r => r.Debit + r.Credit));
                // rows are numbered on after the destination's own
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, RowIds());
                return 0;
            });
            // Sending the same vouchers again is refused with a different message.
            Assert.Equal("اسناد انتخاب شده در مقصد موجود بودند.", bll.TransferSanad(chosen, Dst));
            // The row count stays at 6: two own rows plus two rows for each of the two copied
            // vouchers.
            Assert.Equal(6, AtDst(RowIds).Length);
        }

        [Fact]
        public void TransferSanad_Operation_CopiesReceiptPettyCashAndChequeDocumentsAndLinksTheirVouchers()
        {
            TanKhahModel fund = new TanKhahModel { TankhahName = "تنخواه اداری", GAccID = Guid.NewGuid(), GTafzilID = Guid.NewGuid() };
            fund.GTankhahID = new TanKhahBLL().Insert(fund);
            // The cost is saved with one 300 detail line; its voucher is fetched below through the
            // GSanadId stored on the cost.
            Guid costId = new TankhahCostBLL().Insert(new TankhahCostModel
            {
                GTankhahID = fund.GTankhahID, Tankhah = fund, TankhahName = fund.TankhahName, TankhahCostNo = "1", CreateDate = "1403/02/10", FinancialYear = 1403, CreatedBy = User,
                lstTankhahCostDetail = new List<TankhahCostDetailModel> { new TankhahCostDetailModel { TankhahCostTypeCode = 1, GAccID = Guid.NewGuid(), Price = 300 } }
            }, true);
            SanadModel costSanad = SanadData.Select(new TankhahCostBLL().Select(new TankhahCostModel { GTankhahCostID = costId }).GSanadId);

            CashModel cash = new CashModel { CashName = "صندوق چک", GAccID = Guid.NewGuid(), GAccDarID = Guid.NewGuid(), GAccVakhId = Guid.NewGuid() };
            cash.GCashID = new CashBLL().Insert(cash);
            Guid chkd = new ChkdBLL().InsertUpdate(new ChkdModel { CheckNo = "77", SarDate = "1403/06/01", CheckPrice = 5000, GCashID = cash.GCashID, DaryaftTypeCode = 1, GSubDetailId_Dar = Guid.NewGuid() });
            // The saved cheque is read back in full so that its status and date can be changed
            // before the operation that uses it.
            ChkdModel c = new ChkdBLL().SelectAllByStatus("", User).Single(x => x.GChkdID == chkd);
            c.CheckStatus = "1";
            c.DarJarDate = "1403/05/10";
            // This operation, with OperKind 120, produces a master row whose GSanadId names its
            // voucher.
            TransChkdMasterModel dj = new TransChkdMasterBLL().Insert_Update_DarJarian(
                new TransChkdMasterModel { TransChkdNo = "12", TransDate = "1403/05/10", OperKind = 120, FinancialYear = 1403, CreatedBy = User }, new List<ChkdModel> { c }, new List<ChkdModel>());
            SanadModel djSanad = SanadData.Select(dj.GSanadId);

            AccountNoModel account = new AccountNoModel { GAccountId = Guid.NewGuid(), GBankID = Guid.NewGuid() };
            // The AccountNoModel is passed as args, so its GAccountId and GBankID fill the
            // parameters; the receipt below stores GAccountId in its own GBankID.
            Sql("INSERT INTO tblAccountNo (GAccountID, AccountNo, GBankID, YearMonth, Ask56) VALUES (@GAccountId, '0101', @GBankID, 0, 0)", account);
            // Cash 300, FishPrice 300, the 400 cheque and the 40 KasrDetail add up to the TotPrice
            // and detail price of 1040.
            DaryaftModel d = new DaryaftModel
            {
                DaryaftNo = "1", AtfNo = "", DaryaftDate = "1403/02/10", Description = "", FinancialYear = 1403, OperKind = 100, TotPrice = 1040, CreatedBy = User,
                GCashID = cash.GCashID, Cash = cash, CashPrice = 300, GBankID = account.GAccountId, accountNo = account, FishNo = "55", FishPrice = 300,
                lstDaryaftDetail = { new DaryaftDetailModel { GAccID = Guid.NewGuid(), GTafzilID = Guid.NewGuid(), Price = 1040, pDescription = "" } },
                lstKasrDetail = { new KasrDetailModel { OperKindID = 100, GAccID = Guid.NewGuid(), Price = 40, Description = "کارمزد" } }
            };
            ChkdModel rc = new ChkdModel { CheckNo = "88", SarDate = "1403/05/01", CheckPrice = 400, OperKind = 100, CheckStatus = "1", GCashID = cash.GCashID, Cash = cash, DaryaftTypeCode = 1 };
            d.lstChkd.Add(rc);
            // The cheque goes into both lstChkd and lstChkd_All.
            d.lstChkd_All.Add(rc);
            Guid daryaft = new DaryaftBLL().InsertUpdateBargeDaryaft(d, new List<SaleFactorGhestModel>(), new List<SaleFactorGhestModel>(), new List<CRMFactorGhestModel>(), new List<CRMFactorGhestModel>());
            // The receipt's voucher is found by the operation id together with kind 100.
            SanadModel dSanad = SanadData.SelectByOperID_OperKind(daryaft, 100);

            List<SanadModel> chosen = new List<SanadModel> { costSanad, djSanad, dSanad };
            bll.TransferSanad(chosen, Dst);
            // After TransferSanad alone the copied voucher has OperKind 0, so the operation links
            // are not carried over yet.
            Assert.Equal(0, AtDst(() => SanadData.Select(costSanad.GSanadID)).OperKind);
            bll.TransferSanad_Operation(chosen, Dst);

            AtDst(() =>
            {
                SanadModel s = SanadData.Select(costSanad.GSanadID), t = SanadData.Select(djSanad.GSanadID), u = SanadData.Select(dSanad.GSanadID);
                // OperKind is compared as byte so that the tuple element types match: 102 for the
                // cost, 120 for the cheque operation and 100 for the receipt, each with the source
                // document's id.
                Assert.Equal(((byte)102, costId, (byte)120, dj.GTransChkdMasterId, (byte)100, daryaft), (s.OperKind, s.GOperID, t.OperKind, t.GOperID, u.OperKind, u.GOperID));
                Assert.Equal("تنخواه اداری", TanKhahDAL.Select(fund.GTankhahID).TankhahName);
                Assert.Equal(300m, new TankhahCostBLL().Select(new TankhahCostModel { GTankhahCostID = costId }).lstTankhahCostDetail.Single().Price);
                Assert.Equal("صندوق چک", CashDAL.Select(cash.GCashID).CashName);
                DaryaftModel r = new DaryaftBLL().Select(new DaryaftModel { GDaryaftID = daryaft });
                Assert.Equal((1040m, 40m, 400m, account.GBankID), (r.lstDaryaftDetail.Single().Price, r.lstKasrDetail.Single().Price, r.lstChkd.Single().CheckPrice, AccountNoDAL.Select(account.GAccountId).GBankID));
                // The cheque from the 120 operation exists in the destination with its status "1"
                // and price 5000, found through the master id and the operation kind.
                Assert.Equal(("1", 5000m), ChkdDAL.SelectAllByTransChkdMasterId(dj.GTransChkdMasterId, (byte)OperationKind.واگذاری_چک).Select(x => (x.CheckStatus, x.CheckPrice)).Single());
                return 0;
            });
        }
    }
}
