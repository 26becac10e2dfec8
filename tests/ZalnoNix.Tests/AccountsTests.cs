using System.Data;
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    /// <summary>
    /// Database-backed tests for account codes, detail groups and sub-details, customers, cost
    /// centres, projects, visitors and report groups. Each test filters or counts only the rows it
    /// created.
    /// </summary>
    public class AccountsTests : DatabaseTest
    {
        public AccountsTests(DatabaseFixture f) : base(f) { }

        /// <summary>
        /// Inserts an active account with CredKind 1 and returns its new id. Leaving parent at
        /// Guid.Empty makes a top-level account.
        /// </summary>
        private static Guid Account(string code, string name, int level, Guid parent = default)
        {
            return new AccountCode().Insert(new AccountCodeModel { AccCode = code, AccName = name, AccLevel = level, GParentID = parent, Status = true, CredKind = 1 });
        }

        /// <summary>
        /// Writes the returned id back onto the model so later Update, Delete and overlap checks
        /// can address the group. Min and max are string codes that bound the sub-detail range.
        /// </summary>
        private static DetailGroupModel Group(string name, string min, string max, byte type = 1)
        {
            DetailGroupModel g = new DetailGroupModel { DetailName = name, MinSubDetailCode = min, MaxSubDetailCode = max, GroupTypeCode = type };
            g.GDetailID = new DetailGroupBLL().Insert(g, Guid.Empty);
            return g;
        }

        [Fact]
        public void AccountCode_RegisterReadFindListEditDelete()
        {
            AccountCode bll = new AccountCode();
            Guid kol = Account("61", "دارایی جاری", 2);
            Guid moin = Account("6101", "صندوق", 3, kol);

            AccountCodeModel read = bll.Select(new AccountCodeModel { GAccID = moin });
            Assert.Equal(("6101", "صندوق", kol, 3, true), (read.AccCode, read.AccName, read.GParentID, read.AccLevel, read.Status));
            Assert.Equal(moin, bll.SelectByCode("6101").GAccID);
            // The "6" prefix filter keeps out other tests' accounts. The expected order also
            // relies on SelectAll returning "61" before "6101".
            Assert.Equal(new[] { "61", "6101" }, bll.SelectAll().Select(a => a.AccCode).Where(c => c.StartsWith("6")));

            read.AccName = "صندوق ریالی";
            read.UseBabat = true;
            bll.Update(read);
            Assert.Equal(("صندوق ریالی", true), (bll.SelectByCode("6101").AccName, bll.SelectByCode("6101").UseBabat));

            bll.Delete(read);
            Assert.Null(bll.SelectByCode("6101"));
        }

        [Fact]
        public void AccountCode_RecodeChildrenSaveListAndDeleteNonOffline()
        {
            AccountCode bll = new AccountCode();
            Guid kol = Account("71", "بدهی", 2);
            Guid moin = Account("7101", "حسابهای پرداختنی", 3, kol);
            Account("710101", "تجاری", 4, moin);

            AccountCodeView parent = bll.SelectByCode("71");
            parent.AccCode = "72";
            bll.Update(parent);
            // Update renames only the parent. UpdateAccCodeByParent then rewrites the children's
            // prefix, so "7101" becomes "7201" and "710101" becomes "720101".
            bll.UpdateAccCodeByParent(parent);
            Assert.Equal(new[] { "72", "7201", "720101" }, bll.SelectAll().Select(a => a.AccCode).Where(c => c.StartsWith("7")));

            parent.AccName = "بدهیهای جاری";
            AccountCodeView synced = new AccountCodeView { GAccID = Guid.NewGuid(), AccCode = "73", AccName = "سرمایه", AccLevel = 2 };
            // The existing parent is updated in place. The row with a fresh id is inserted and
            // keeps that id, as the next assertions check.
            bll.InsertUpdate(new List<AccountCodeView> { parent, synced });
            Assert.Equal("بدهیهای جاری", bll.SelectByCode("72").AccName);
            Assert.Equal(synced.GAccID, bll.SelectByCode("73").GAccID);

            // Both codes that went through InsertUpdate ("72" and "73") are expected to be
            // removed. The children created with Insert stay.
            bll.DeleteNonOffline();
            Assert.Equal(new[] { "7201", "720101" }, bll.SelectAll().Select(a => a.AccCode).Where(c => c.StartsWith("7")));
        }

        [Fact]
        public void CodingAccounting_RangeLevelsAndSubGroups()
        {
            Guid kol = Account("91", "درآمد", 2);
            Guid sale = Account("9101", "فروش", 3, kol);
            Account("9102", "سایر درآمدها", 3, kol);
            Account("9201", "بهای تمام شده", 3);
            TblCodingAccountingBLL bll = new TblCodingAccountingBLL();

            // With level 4 and range "91".."91", only the 91xx children come back, in code order.
            // "9201" has no parent and is not included.
            Assert.Equal(new[] { "9101", "9102" }, bll.Select(4, "91", "91").Select(a => a.AccCode));
            // Range "9".."9" yields three rows (9101, 9102, 9201), so the bounds act as code
            // prefixes.
            Assert.Equal(3, bll.SelectDataSet(4, "9", "9").Tables[0].Rows.Count);
            Assert.Contains(bll.SelectAll(2), a => a.AccCode == "91");
            Assert.DoesNotContain(bll.SelectAll(2), a => a.AccCode == "9101");
            Assert.True(bll.HavingSubGroup(kol));
            Assert.False(bll.HavingSubGroup(sale));
            // The id read back through the coding view must give the same answers as the Guid
            // returned by Insert.
            Assert.True(bll.HavingSubGroup(bll.Select(2, "91", "91")[0].AccID));
            Assert.False(bll.HavingSubGroup(bll.Select(4, "9101", "9101")[0].AccID));
        }

        [Fact]
        public void DetailGroup_RegisterEditListDeleteAndOverlap()
        {
            DetailGroupBLL bll = new DetailGroupBLL();
            DetailGroupModel persons = Group("اشخاص", "80000", "80999");
            DetailGroupModel centres = Group("مراکز هزینه", "81000", "81999");

            // CheckTadakholeCode lists the groups whose code range overlaps [min, max]. The group
            // whose id is passed is left out.
            Assert.Empty(bll.CheckTadakholeCode("82000", "82999", Guid.Empty));
            // A group's own range does not count as an overlap when its id is passed.
            Assert.Empty(bll.CheckTadakholeCode("80000", "80999", persons.GDetailID));
            // 80500..81200 touches both groups. The centres group is excluded by id, so only the
            // persons group is reported.
            Assert.Equal("اشخاص", Assert.Single(bll.CheckTadakholeCode("80500", "81200", centres.GDetailID)).EName);
            // An empty lower bound is expected to report nothing, even though 80500 lies inside
            // the persons range.
            Assert.Empty(bll.CheckTadakholeCode("", "80500", Guid.Empty));

            centres.MaxSubDetailCode = "81499";
            bll.Update(centres);
            Assert.Equal(new[] { "80999", "81499" }, bll.SelectAll(Guid.Empty).Select(g => g.MaxSubDetailCode).Where(c => c.StartsWith("8")));
            bll.Delete(persons, Guid.Empty);
            Assert.DoesNotContain(bll.SelectAll(Guid.Empty), g => g.GDetailID == persons.GDetailID);
        }

        [Fact]
        public void SubDetailGroup_RegisterWithAccessNextCodeDuplicateEditDelete()
        {
            DetailGroupModel g = Group("اشخاص", "1000", "1999");
            Guid user = Guid.NewGuid();
            // The user is granted access to the group directly in SQL. Inserting with that user
            // then adds a row to tblSubDetailUser.
            Sql($"INSERT INTO tblDetailGroupUser (GDetailID, GUserID) VALUES ('{g.GDetailID}', '{user}')");
            SubDetailGroupBLL bll = new SubDetailGroupBLL();

            // On an empty group the next code is the group minimum. After "1000" is taken it
            // becomes "1001".
            Assert.Equal("1000", bll.MaxSubDetailCode(g));
            Guid ali = bll.Insert(new SubDetailGroupModel { GDetailID = g.GDetailID, SubDetailCode = "1000", SubDetailName = "علی", Status = "1" }, user);
            Assert.Equal(1L, Convert.ToInt64(Value($"SELECT COUNT(*) FROM tblSubDetailUser WHERE GSubDetailID = '{ali}' AND GUserID = '{user}'")));
            Assert.Equal("1001", bll.MaxSubDetailCode(g));

            // A duplicate code does not throw. Insert returns Guid.Empty and sets ErrorMessage
            // instead.
            Assert.Equal(Guid.Empty, bll.Insert(new SubDetailGroupModel { GDetailID = g.GDetailID, SubDetailCode = "1000", SubDetailName = "رضا" }, user));
            Assert.Equal("کد وارد شده تکراری می باشد", bll.ErrorMessage);
            // Another row holding the code counts as a duplicate. Passing the row's own id
            // excludes it.
            Assert.True(bll.SelectTekrarCode("1000", Guid.Empty));
            Assert.False(bll.SelectTekrarCode("1000", ali));

            SubDetailGroupModel edit = Assert.Single(bll.SelectByDetailID(g.GDetailID, user));
            edit.SubDetailName = "علی رضایی";
            bll.Update(edit);
            Assert.Equal("علی رضایی", bll.SelectByDetailID(g.GDetailID, user)[0].SubDetailName);
            bll.Delete(edit);
            Assert.Empty(bll.SelectByDetailID(g.GDetailID, user));
            // Deleting the sub-detail also removes its user-access rows.
            Assert.Equal(0L, Convert.ToInt64(Value($"SELECT COUNT(*) FROM tblSubDetailUser WHERE GUserID = '{user}'")));
        }

        [Fact]
        public void Customer_RegisterEditListDeleteWithDetailAccount()
        {
            DetailGroupModel g = Group("مشتریان", "3000", "3999");
            TblCustomerBLL bll = new TblCustomerBLL();
            // With an empty CustNo, Insert assigns the group's next code. It also creates a
            // sub-detail named PreName + space + CustName.
            TblCustomerModel c = bll.Insert(new TblCustomerModel { CustNo = "", PreName = "آقای", CustName = "احمدی", Status = "1", CustTypeCode = 2 }, g.GDetailID, Guid.Empty);

            Assert.Equal("3000", c.CustNo);
            SubDetailGroupModel sub = Assert.Single(new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty));
            Assert.Equal((c.GSubDetailID, "3000", "آقای احمدی"), (sub.GSubDetailID, sub.SubDetailCode, sub.SubDetailName));
            Assert.True(bll.TekrarCustomerCode(Guid.Empty, "3000"));
            Assert.False(bll.TekrarCustomerCode(c.GCustomerID, "3000"));

            c.CustName = "محمدی";
            c.Mobile = "09120000000";
            // Updating the customer also renames the linked sub-detail.
            bll.Update(c, g.GDetailID, Guid.Empty);
            TblCustomerModel read = Assert.Single(bll.SelectAllWithSubDetail(g.GDetailID, Guid.Empty));
            Assert.Equal(("محمدی", "09120000000", g.GDetailID), (read.CustName, read.Mobile, read.GDetailID));
            Assert.Equal("آقای محمدی", new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty)[0].SubDetailName);
            Assert.Single(bll.SelectAllByCustTypeCode(Guid.Empty, 2));
            Assert.Empty(bll.SelectAllByCustTypeCode(Guid.Empty, 1));

            // Delete removes the customer's sub-detail as well.
            bll.Delete(read, Guid.Empty);
            Assert.Empty(bll.SelectAllByCustTypeCode(Guid.Empty, 2));
            Assert.Empty(new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty));
        }

        [Fact]
        public void Customer_InsertUpdateAndContactPersons()
        {
            DetailGroupModel g = Group("مشتریان", "3000", "3999");
            TblCustomerBLL bll = new TblCustomerBLL();
            TblCustomerModel c = new TblCustomerModel { GDetailID = g.GDetailID, CustNo = "3005", CustName = "رضوی", Status = "1" };
            // The first call inserts and the second call with the same model updates. Only one
            // customer and one sub-detail result, and the sub-detail's CostKindID is 1.
            Assert.True(bll.InsertUpdate(c));
            c.CustName = "رضوی نژاد";
            Assert.True(bll.InsertUpdate(c));
            TblCustomerModel read = Assert.Single(bll.SelectAllWithSubDetail(g.GDetailID, Guid.Empty));
            SubDetailGroupModel sub = Assert.Single(new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty));
            Assert.Equal(("رضوی نژاد", sub.GSubDetailID, 1), (read.CustName, read.GSubDetailID, sub.CostKindID));

            CustomerToPersonBLL persons = new CustomerToPersonBLL();
            persons.Insert(new CustomerToPersoModel { GCustomerID = c.GCustomerID, PersonTypeID = 2 });
            persons.Insert(new CustomerToPersoModel { GCustomerID = c.GCustomerID, PersonTypeID = 1 });
            // Contact persons come back ordered by PersonTypeID, not in insertion order (2 was
            // inserted before 1).
            Assert.Equal(new[] { 1, 2 }, persons.SelectByCustomerID(c.GCustomerID).Select(p => p.PersonTypeID));
            // Delete takes the customer id and removes all of that customer's persons.
            persons.Delete(c.GCustomerID);
            Assert.Empty(persons.SelectByCustomerID(c.GCustomerID));
        }

        [Fact]
        public void CenterBase_RegisterEditListDelete()
        {
            DetailGroupModel g = Group("مراکز هزینه", "4000", "4999");
            CenterBaseBLL bll = new CenterBaseBLL();
            Assert.Equal("4000", bll.MaxSubDetailCode(g));
            CenterBaseModel cb = new CenterBaseModel { cbCode = "4000", cbName = "تولید", CenterBaseTypeCode = 1, OverheadRate = 2.5m };
            // Insert also fills cb.GSubDetailID, which the later read is compared against.
            cb.GcbID = bll.Insert(cb, g.GDetailID, Guid.Empty);

            Assert.True(bll.TekrarCenterBaseCode(Guid.Empty, "4000"));
            Assert.False(bll.TekrarCenterBaseCode(cb.GcbID, "4000"));
            Assert.Equal("4001", bll.MaxSubDetailCode(g));
            cb.cbName = "تولید ۱";
            bll.UpdateWithSubDetailGroup(cb, g.GDetailID, Guid.Empty);
            CenterBaseModel read = Assert.Single(bll.SelectAllWithSubDetail(g.GDetailID, Guid.Empty));
            Assert.Equal(("تولید ۱", 2.5m, cb.GSubDetailID), (read.cbName, read.OverheadRate, read.GSubDetailID));
            Assert.Equal("تولید ۱", new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty)[0].SubDetailName);

            bll.Delete(read);
            Assert.Empty(bll.SelectAll(Guid.Empty));
            Assert.Empty(new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty));
        }

        [Fact]
        public void ProjectInfo_RegisterReadEditDeleteAndRollbackOnTakenCode()
        {
            DetailGroupModel g = Group("پروژه ها", "5000", "5999");
            ProjectInfoBLL bll = new ProjectInfoBLL();
            // The group is empty, so the code handed out is the group minimum "5000".
            ProjectInfoModel p = new ProjectInfoModel { ProjectInfoCode = bll.MaxSubDetailCode(g), ProjectInfoName = "ساختمان", FromDate = "1403/01/01", ProjectPrice = 1000 };
            p.GProjectInfoID = bll.Insert(p, g.GDetailID, Guid.Empty);

            ProjectInfoModel read = bll.Select(p.GProjectInfoID);
            Assert.Equal(("5000", "ساختمان", "1403/01/01", 1000m), (read.ProjectInfoCode, read.ProjectInfoName, read.FromDate, read.ProjectPrice));
            Assert.Single(bll.SelectAll(g.GDetailID, Guid.Empty));
            Assert.True(bll.TekrarProjectInfoCode(Guid.Empty, "5000"));

            read.ProjectInfoName = "ساختمان اداری";
            bll.Update(read, g.GDetailID, Guid.Empty);
            Assert.Equal("ساختمان اداری", bll.Select(read).ProjectInfoName);
            Assert.Equal(read.GSubDetailID, new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty)[0].GSubDetailID);

            // A taken code makes Insert throw. The Single that follows shows the failed insert
            // left no project behind.
            Assert.ThrowsAny<Exception>(() => bll.Insert(new ProjectInfoModel { ProjectInfoCode = "5000", ProjectInfoName = "تکراری" }, g.GDetailID, Guid.Empty));
            Assert.Single((List<ProjectInfoModel>)bll.SelectAllProject(Guid.Empty));

            bll.Delete(read);
            Assert.Empty((List<ProjectInfoModel>)bll.SelectAllProject(Guid.Empty));
            Assert.Empty(new SubDetailGroupBLL().SelectByDetailID(g.GDetailID, Guid.Empty));
        }

        [Fact]
        public void Vizitor_RegisterReadFullEditDelete()
        {
            DetailGroupModel g = Group("بازاریابان", "6000", "6999");
            VizitorBLL bll = new VizitorBLL();
            Guid kala = Guid.NewGuid(), customer = Guid.NewGuid(), route = Guid.NewGuid();
            VizitorModel v = new VizitorModel { VizitorCode = "6000", VizitorName = "کریمی", Active = true };
            v.lstVisitor2Kala.Add(new Visitor2KalaModel { GKalaID = kala });
            v.lstVisitorToCustomer.Add(new VisitorToCustomerModel { GCustomerID = customer });
            v.lstVizitorToRoute.Add(new VizitorToRouteModel { GRouteID = route });
            v.lstVizitorPursantDetail.Add(new VizitorPursantDetailModel { StartDate = "1403/01/01", DarsadPursant = 2 });
            // Insert fills v.GSubDetailID, which SelectFull uses as its lookup key.
            bll.Insert(v, g.GDetailID, Guid.Empty);

            VizitorModel full = bll.SelectFull(new VizitorModel { GSubDetailID = v.GSubDetailID });
            Assert.Equal(("کریمی", kala, customer, route, 2m), (full.VizitorName, full.lstVisitor2Kala[0].GKalaID, full.lstVisitorToCustomer[0].GCustomerID,
                full.lstVizitorToRoute[0].GRouteID, full.lstVizitorPursantDetail[0].DarsadPursant));

            full.VizitorName = "کریمی نیا";
            full.lstVisitor2Kala.Clear();
            full.lstVizitorPursantDetail.Add(new VizitorPursantDetailModel { StartDate = "1403/07/01", DarsadPursant = 3 });
            // Update replaces the child lists. The cleared goods list ends with 0 rows, and the
            // commission list grows to 2.
            bll.Update(full, g.GDetailID, Guid.Empty);
            VizitorModel edited = bll.SelectFull(full);
            Assert.Equal(("کریمی نیا", 0, 2), (edited.VizitorName, edited.lstVisitor2Kala.Count, edited.lstVizitorPursantDetail.Count));
            Assert.Single(bll.SelectAllWithSubDetail(g.GDetailID, Guid.Empty));

            // While a sale factor row references the visitor, Delete throws and the visitor stays.
            Sql($"INSERT INTO SaleFactorToVisitor (GVisitorID) VALUES ('{edited.GVisitorID}')");
            Assert.Throws<Exception>(() => bll.Delete(edited));
            Assert.Single(bll.SelectAllWithSubDetail(g.GDetailID, Guid.Empty));
            Sql("DELETE FROM SaleFactorToVisitor");
            bll.Delete(edited);
            Assert.Empty(bll.SelectAllWithSubDetail(g.GDetailID, Guid.Empty));
            // This counts the whole table, so it assumes no other visitor commission rows exist.
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM tblVizitorPursantDetail")));
        }

        [Fact]
        public void ReportGroup_RegisterReadEditDeleteWithDetails()
        {
            ReportGroupBLL bll = new ReportGroupBLL();
            Guid cash = Account("8101", "صندوق", 3), bank = Account("8102", "بانک", 3);
            // The group taking this code is deleted further down. InsertNew must then receive the
            // same code again, so NextCode reuses freed codes.
            string no = bll.NextCode();
            Guid plain = bll.Insert(new ReportGroupModel { ReportGroupNo = no, ReportGroupName = "موقت" });
            Assert.Equal("موقت", bll.Select(new ReportGroupModel { GReportGroupID = plain }).ReportGroupName);
            bll.Update(new ReportGroupModel { GReportGroupID = plain, ReportGroupNo = no, ReportGroupName = "موقت ۱" });
            Assert.Contains(bll.SelectAll(), x => x.ReportGroupName == "موقت ۱");
            bll.Delete(new ReportGroupModel { GReportGroupID = plain });
            Assert.DoesNotContain(bll.SelectAll(), x => x.GReportGroupID == plain);

            ReportGroupModel g = new ReportGroupModel { ReportGroupNo = bll.NextCode(), ReportGroupName = "نقد" };
            g.lstReportGroupDetail.Add(new ReportGroupDetailModel { GAccID = cash });
            g.GReportGroupID = bll.InsertNew(g);
            Assert.Equal(no, g.ReportGroupNo);
            Assert.True(bll.IsDuplicateCode(no, Guid.Empty));
            Assert.False(bll.IsDuplicateCode(no, g.GReportGroupID));
            // NextCode is the highest numeric code plus one, e.g. "5" gives "6".
            Assert.Equal((long.Parse(no) + 1).ToString(), bll.NextCode());

            g.lstReportGroupDetail.Add(new ReportGroupDetailModel { GAccID = bank });
            bll.UpdateNew(g);
            // Both sides are sorted because detail order is not part of the contract.
            Assert.Equal(new[] { bank, cash }.OrderBy(x => x), bll.SelectNew(g).lstReportGroupDetail.Select(d => d.GAccID).OrderBy(x => x));

            ReportGroupDetailBLL details = new ReportGroupDetailBLL();
            // The same account may appear twice in one group, which makes 3 detail rows.
            Guid extra = details.Insert(new ReportGroupDetailModel { GReportGroupID = g.GReportGroupID, GAccID = bank });
            Assert.Equal(3, details.SelectByReportGroupID(g.GReportGroupID).Count);
            details.Delete(new ReportGroupDetailModel { GReportGroupDetailID = extra });
            Assert.Equal(2, details.SelectByReportGroupID(g.GReportGroupID).Count);

            // DeleteNew removes the group's detail rows too.
            bll.DeleteNew(g);
            Assert.DoesNotContain(bll.SelectAll(), x => x.GReportGroupID == g.GReportGroupID);
            Assert.Empty(details.SelectByReportGroupID(g.GReportGroupID));
        }

        [Fact]
        public void ReportGroup_SelectReportSumsVoucherRowsOfItsAccountsInRange()
        {
            Guid kol = Account("11", "دارایی جاری", 2);
            Guid cash = Account("1101", "صندوق", 3, kol), bank = Account("1102", "بانک", 3, kol), sale = Account("4101", "فروش", 3);
            // Posts a balanced two-row voucher: the given account is debited and the sale account
            // credited by the same amount.
            void Voucher(string date, Guid debitAcc, decimal amount) => SanadData.Insert(new SanadModel
            {
                SanadDate = date,
                lstSanadrad = new List<SanadradModel>
                {
                    new SanadradModel { GAccID = debitAcc, Debit = amount, Description = "" },
                    new SanadradModel { GAccID = sale, Credit = amount, Description = "" },
                },
            });
            Voucher("1403/02/01", cash, 100);
            Voucher("1403/03/01", bank, 50);
            Voucher("1403/09/01", cash, 7);

            ReportGroupBLL bll = new ReportGroupBLL();
            ReportGroupModel assets = new ReportGroupModel { ReportGroupNo = "101", ReportGroupName = "دارایی" };
            assets.lstReportGroupDetail.Add(new ReportGroupDetailModel { GAccID = kol });
            assets.lstReportGroupDetail.Add(new ReportGroupDetailModel { GAccID = cash });
            assets.GReportGroupID = bll.InsertNew(assets);
            ReportGroupModel income = new ReportGroupModel { ReportGroupNo = "102", ReportGroupName = "درآمد" };
            income.lstReportGroupDetail.Add(new ReportGroupDetailModel { GAccID = sale });
            income.GReportGroupID = bll.InsertNew(income);
            ReportGroupModel empty = new ReportGroupModel { ReportGroupNo = "103", ReportGroupName = "خالی" };
            empty.GReportGroupID = bll.InsertNew(empty);

            // The date range ends at 1403/06/31, so the voucher of 7 dated 1403/09/01 is excluded.
            // Rows come back in the order the groups are passed.
            DataTable t = new ReportGroupDetailBLL().SelectReport(new List<ReportGroupModel> { assets, income, empty }, 1403, "1403/01/01", "1403/06/31", Guid.Empty).Tables[0];
            Assert.Equal(3, t.Rows.Count);
            // A group with no accounts still yields a row, with zero amounts.
            Assert.Equal(0m, Convert.ToDecimal(t.Rows[2]["Debit"]));
            // The assets group lists both "11" and its child "1101", yet Debit is 100 (cash) + 50
            // (bank, via parent "11") = 150, not 250. Each voucher row is counted once, and Remain
            // = Debit - Credit.
            Assert.Equal((150m, 0m, 150m), (Convert.ToDecimal(t.Rows[0]["Debit"]), Convert.ToDecimal(t.Rows[0]["Credit"]), Convert.ToDecimal(t.Rows[0]["Remain"])));
            // Income has Debit 0 and Credit 150, so Remain is 0 - 150 = -150.
            Assert.Equal(-150m, Convert.ToDecimal(t.Rows[1]["Remain"]));
        }
    }
}
