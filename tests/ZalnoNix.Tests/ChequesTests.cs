/*
 * Runs end-to-end tests of cheque handling against a real database. The areas covered are cheque
 * books and their leaves, received cheques moving through statuses, the voucher rows each
 * operation posts, and the undo of each step. Every test creates its own accounts, cash boxes and
 * cheques through the helpers below and drives one business-layer class. It then reads results
 * back through the list methods, raw SQL on tblChkd, or voucher rows from SanadData. The whole
 * class shares one database, so assertions filter by freshly generated ids rather than relying on
 * empty tables.
 */
using DORSANEX.CommonLibrary;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    public class ChequesTests : DatabaseTest
    {
        public ChequesTests(DatabaseFixture f) : base(f) { }

        /// <summary>
        /// One user id shared by every test, both as creator of operation headers and as the user
        /// the status lists are queried for; being static it stays the same for the whole class
        /// run.
        /// </summary>
        private static readonly Guid User = Guid.NewGuid();

        /// <summary>
        /// Inserts the bank account by raw SQL, with a fixed account number and new ids for its
        /// bank, main and DarJ accounts. This lets voucher assertions tell which row hit which
        /// account. The YearMonth flag is only set to true by the issued-cheque pass test.
        /// </summary>
        private static AccountNoModel NewAccount(bool YearMonth = false)
        {
            AccountNoModel a = new AccountNoModel { GAccountId = Guid.NewGuid(), AccountName = "جاری ملت", GBankID = Guid.NewGuid(), GAccID = Guid.NewGuid(), GDarjID = Guid.NewGuid(), YearMonth = YearMonth };
            Sql("INSERT INTO tblAccountNo (GAccountID, AccountNo, AccountName, GBankID, GAccID, GDarjID, YearMonth, Ask56) VALUES (@GAccountId, '2020', @AccountName, @GBankID, @GAccID, @GDarjID, @YearMonth, 0)", a);
            return a;
        }

        /// <summary>
        /// Goes through CashBLL.Insert, which returns the new id. The three distinct account ids
        /// let cashing, move and protest vouchers be told apart.
        /// </summary>
        private static CashModel NewCash()
        {
            CashModel c = new CashModel { CashName = "صندوق چک", GAccID = Guid.NewGuid(), GAccDarID = Guid.NewGuid(), GAccVakhId = Guid.NewGuid() };
            c.GCashID = new CashBLL().Insert(c);
            return c;
        }

        /// <summary>
        /// Receives a cheque through ChkdBLL.InsertUpdate and returns its id. The cheque number is
        /// "77" plus the price, so a price of 1000 gives "771000". The due date "1403/06/01" is
        /// what the due-date test expects back after undo. Passing 3 as DaryaftTypeCode makes the
        /// cheque one that the fourth argument of SelectAllByStatus can leave out.
        /// </summary>
        private static Guid Receive(CashModel Cash, decimal Price, int DaryaftTypeCode = 1) =>
            new ChkdBLL().InsertUpdate(new ChkdModel { CheckNo = "77" + Price, SarDate = "1403/06/01", CheckPrice = Price, GCashID = Cash.GCashID, DaryaftTypeCode = DaryaftTypeCode, GSubDetailId_Dar = Guid.NewGuid() });

        /// <summary>
        /// Single throws unless exactly one listed cheque has this id, so the helper also asserts
        /// that the cheque is in that status list for User.
        /// </summary>
        private static ChkdModel Listed(string Status, Guid GChkdID) => new ChkdBLL().SelectAllByStatus(Status, User).Single(c => c.GChkdID == GChkdID);

        /// <summary>
        /// Reads the status column directly, bypassing the business layer; Convert.ToString turns a
        /// database null into "", so tests compare against "" either way.
        /// </summary>
        private static string Status(Guid GChkdID) => Convert.ToString(Value("SELECT CheckStatus FROM tblChkd WHERE GChkdID = @GChkdID", new { GChkdID }));

        /// <summary>
        /// Keeps the rows in the order the data layer returns them, so comparisons with an array
        /// also check debit/credit row order.
        /// </summary>
        private static (Guid, decimal, decimal)[] Rows(Guid GSanadID) => SanadData.Select(GSanadID).lstSanadrad.Select(r => (r.GAccID, r.Debit, r.Credit)).ToArray();

        /// <summary>
        /// All headers share number, dates and year; only the operation kind differs between tests,
        /// and Transfer shows the stored number can be replaced on save.
        /// </summary>
        private static TransChkdMasterModel Master(byte OperKind) =>
            new TransChkdMasterModel { TransChkdNo = "12", TransDate = "1403/05/10", OperKind = OperKind, FinancialYear = 1403, CreatedBy = User, CreatedDate = "1403/05/10" };

        /// <summary>
        /// L&lt;ChkdModel&gt;() is used for the empty second list every Insert_Update_* call takes.
        /// </summary>
        private static List<T> L<T>(params T[] items) => items.ToList();

        private static CheckDetailModel Leaf(Guid GSerialId) => new CheckDetailBLL().Select(new CheckDetailModel { GSerialId = GSerialId });

        /// <summary>
        /// Loads the cheques linked to an operation header for the Delete_* calls; the cashing test
        /// passes 121 instead of 0 as the second argument.
        /// </summary>
        private static List<ChkdModel> Of(TransChkdMasterModel m) => ChkdDAL.SelectAllByTransChkdMasterId(m.GTransChkdMasterId, 0);

        [Fact]
        public void ChequeBook_RegisterWithLeavesReadListDelete()
        {
            AccountNoModel acc = NewAccount();
            DastehCheckBLL bll = new DastehCheckBLL();
            DastehCheckModel book = new DastehCheckModel { GAccountId = acc.GAccountId, CreateDate = "1403/01/05", SerialFrom = 100, SerialTo = 102, Description = "دسته اول" };
            // Adds one leaf per serial from SerialFrom to SerialTo before Insert, so the leaves
            // are saved together with the book.
            for (int s = 100; s <= 102; s++)
                book.lstCheckDetail.Add(new CheckDetailModel { CheckSerial = s, GAccountId = acc.GAccountId, CheckStatus = "0" });
            book.GCheckId = bll.Insert(book);

            DastehCheckModel read = bll.Select(book);
            Assert.Equal(("دسته اول", 100, 102), (read.Description, read.SerialFrom, read.SerialTo));
            // Leaves come back in serial order, 100, 101, 102.
            Assert.Equal(new[] { 100, 101, 102 }, read.lstCheckDetail.Select(l => l.CheckSerial));
            // The account is new, so exactly one book is found for it.
            Assert.Equal(book.GCheckId, Assert.Single(bll.SelectAllByAccountId(acc.GAccountId)).GCheckId);
            Assert.Contains(bll.SelectAll(), b => b.GCheckId == book.GCheckId);
            Assert.True(bll.SelectByAccountIdBool(acc.GAccountId));

            // Deleting the book also removes its leaves, as the last assertion checks by book id.
            bll.Delete(read);
            Assert.False(bll.SelectByAccountIdBool(acc.GAccountId));
            Assert.Empty(new CheckDetailBLL().SelectAllByCheckID(book.GCheckId));
        }

        [Fact]
        public void Leaves_RegisterReadListStatusesAndDuplicate()
        {
            CheckDetailBLL bll = new CheckDetailBLL();
            // Both ids have no matching book or payment row; the leaves only carry them as values.
            Guid book = Guid.NewGuid(), payment = Guid.NewGuid();
            CheckDetailModel blank = new CheckDetailModel { GCheckId = book, CheckSerial = 5001, CheckStatus = "0" };
            blank.GSerialId = bll.Insert(blank);
            Guid issued = bll.Insert(new CheckDetailModel { GCheckId = book, CheckSerial = 5002, CheckStatus = "1", CheckPrice = 750, CheckFor = "شرکت الف", GOperID = payment, OperKind = 119 });

            Assert.Equal("شرکت الف", Leaf(issued).CheckFor);
            // Issued leaves are found by operation kind plus operation id, here 119 and the
            // payment id.
            Assert.Equal(issued, Assert.Single(bll.SelectAll(119, payment)).GSerialId);
            Assert.Equal(new[] { 5001, 5002 }, bll.SelectAllByCheckID(book).Select(l => l.CheckSerial));
            Assert.Equal(2, bll.SelectAll().Count(l => l.GCheckId == book));
            // IsDuplicate is given only a serial, with no book or account; 5003 is never inserted
            // in this class.
            Assert.True(bll.IsDuplicate(5001));
            Assert.False(bll.IsDuplicate(5003));

            List<string> names = new List<string>();
            // Each mark is applied to the same blank leaf in turn and its status name read right
            // after, so the expected array pairs each call with the name it leaves.
            foreach (Action mark in new Action[] { () => bll.EbtalCheck(blank.GSerialId, "3"), () => bll.FreeCheck(blank.GSerialId), () => bll.PrevVosol(blank.GSerialId) })
            {
                mark();
                names.Add(bll.Fetch_CheckStatusName(blank.GSerialId));
            }
            Assert.Equal(new[] { "باطل شده", "سفید", "وصول قبلی" }, names);

            // Resets the issued leaf to status "0", price 0 and an empty operation id in one call.
            bll.ReturnToBaseStatus(issued);
            Assert.Equal(("0", 0d, Guid.Empty), (Leaf(issued).CheckStatus, Leaf(issued).CheckPrice, Leaf(issued).GOperID));

            bll.Delete(blank);
            // Select returns null for a deleted leaf rather than throwing.
            Assert.Null(bll.Select(blank));
        }

        [Fact]
        public void Leaves_FirstCheckMarksOnlyTheBlankLeavesBeforeItUsed()
        {
            CheckDetailBLL bll = new CheckDetailBLL();
            Guid book = Guid.NewGuid();
            // Serials 6001 to 6004 in one book, with only 6002 already used (status "1").
            foreach (int s in new[] { 6001, 6002, 6003, 6004 })
                bll.Insert(new CheckDetailModel { GCheckId = book, CheckSerial = s, CheckStatus = s == 6002 ? "1" : "0" });
            // FirstCheck at 6003 marks the blank leaves with a lower serial as "4". So 6001
            // becomes "4", 6002 stays "1", and 6003 and 6004 stay "0".
            bll.FirstCheck(new CheckDetailModel { GCheckId = book, CheckSerial = 6003 });
            Assert.Equal(new[] { "4", "1", "0", "0" }, bll.SelectAllByCheckID(book).Select(l => l.CheckStatus));
        }

        [Fact]
        public void ReceivedCheques_SaveListByStatusCashAndGuaranteeRowsDelete()
        {
            CashModel a = NewCash(), b = NewCash();
            // c1 and the guarantee cheque sit in cash box a, c2 in cash box b, so the cash filter
            // below drops c2.
            Guid c1 = Receive(a, 1000), c2 = Receive(b, 2000), guarantee = Receive(a, 3000, 3);
            ChkdBLL bll = new ChkdBLL();
            // An empty status with cash a returns both cheques of that box in insertion order.
            Assert.Equal(new[] { c1, guarantee }, bll.SelectAllByStatus("", User, a.GCashID).Select(c => c.GChkdID));
            // Null status with false as the last argument leaves out the DaryaftTypeCode 3
            // guarantee cheque.
            Assert.Equal(new[] { c1 }, bll.SelectAllByStatus(null, User, a.GCashID, false).Select(c => c.GChkdID));
            Assert.Equal(a.CashName, Listed("", c1).Cash.CashName);

            // Saving a model that already has an id updates it and returns the same id.
            ChkdModel m = Listed("", c1);
            m.CheckPrice = 1500;
            Assert.Equal(c1, bll.InsertUpdate(m));
            Assert.Equal(1500m, Listed("", c1).CheckPrice);

            TransChkdBLL trans = new TransChkdBLL();
            // A transaction row with status "1" moves c2 into the "1" list. Its RowId is 2 because
            // receiving the cheque already wrote row 1, which is read back next.
            trans.Insert(new TransChkdModel { GChkdID = c2, TransDate = "1403/05/01", OperKind = 120, CheckStatus = "1", FinancialYear = 1403 });
            Assert.Equal(2, Listed("1", c2).RowId);
            TransChkdModel row = TransChkdDAL.SelectByRowId(c2, 1);
            row.Description = "ویرایش";
            // InsertUpdate on an existing row edits it in place and returns true.
            Assert.True(trans.InsertUpdate(row));
            Assert.Equal("ویرایش", TransChkdDAL.SelectByRowId(c2, 1).Description);

            bll.Delete(m);
            Assert.DoesNotContain(bll.SelectAllByStatus("", User), c => c.GChkdID == c1);
        }

        [Fact]
        public void Operations_PlainKeep()
        {
            TransChkdMasterBLL bll = new TransChkdMasterBLL();
            // Plain header with no cheques or voucher: insert, update, select, list and delete.
            TransChkdMasterModel m = Master(130);
            m.GTransChkdMasterId = bll.Insert(m);
            m.Description = "شرح جدید";
            bll.Update(m);
            Assert.Equal("شرح جدید", bll.Select(m).Description);
            Assert.Contains(bll.SelectAll(), x => x.GTransChkdMasterId == m.GTransChkdMasterId);
            bll.Delete(m);
            Assert.Null(bll.Select(m));
        }

        [Fact]
        public void InProcessThenCollected_VouchersAndUndoStepByStep()
        {
            CashModel cash = NewCash();
            AccountNoModel acc = NewAccount();
            Guid id = Receive(cash, 5000);
            TransChkdMasterBLL bll = new TransChkdMasterBLL();

            ChkdModel c = Listed("", id);
            // Status "1", the DarJarian date and the bank account must all be set before the call.
            // The voucher debits the account's GDarjID and credits the cash box's GAccDarID with
            // 5000.
            c.CheckStatus = "1";
            c.DarJarDate = "1403/05/10";
            c.AccountNo = acc;
            TransChkdMasterModel dj = bll.Insert_Update_DarJarian(Master(120), L(c), L<ChkdModel>());
            Assert.Equal(new[] { (acc.GDarjID, 5000m, 0m), (cash.GAccDarID, 0m, 5000m) }, Rows(dj.GSanadId));

            ChkdModel v = Listed("1", id);
            v.CheckStatus = "3";
            v.VosolDate = "1403/06/02";
            // The Vosol step moves the same 5000 from GDarjID to the bank account and sets status
            // "3".
            TransChkdMasterModel vo = bll.Insert_Update_Vosol(Master(123), L(v), L<ChkdModel>());
            Assert.Equal(new[] { (acc.GBankID, 5000m, 0m), (acc.GDarjID, 0m, 5000m) }, Rows(vo.GSanadId));
            Assert.Equal("3", Status(id));

            // Undo runs in reverse order. Removing Vosol puts the status back to "1" and deletes
            // its voucher, and only then is DarJarian undone.
            bll.Delete_Vosol(vo, Of(vo), User);
            Assert.Equal("1", Status(id));
            Assert.Null(SanadData.Select(vo.GSanadId));

            bll.Delete_DarJarian(dj, Of(dj), User);
            // After the DarJarian undo the cheque is back in the "" list with its date cleared.
            Assert.Equal("", Listed("", id).DarJarDate);
            Assert.Null(bll.Select(dj));
        }

        [Fact]
        public void Protest_SavedWithVoucherAndUndonePutsThePreviousRowStatusBack()
        {
            CashModel cash = NewCash();
            AccountNoModel acc = NewAccount();
            Guid id = Receive(cash, 800);
            TransChkdMasterBLL bll = new TransChkdMasterBLL();
            ChkdModel c = Listed("", id);
            c.CheckStatus = "1";
            c.AccountNo = acc;
            bll.Insert_Update_DarJarian(Master(120), L(c), L<ChkdModel>());

            ChkdModel p = Listed("1", id);
            p.CheckStatus = "6";
            p.VakhastFromBankDate = "1403/06/05";
            TransChkdMasterModel vk = Master(124);
            vk.TransDate = "1403/06/05";
            // The protest voucher debits the cash box's GAccVakhId and credits the account's
            // GDarjID with 800.
            bll.Insert_Update_VakhastChkd(vk, L(p), L<ChkdModel>());
            Assert.Equal(new[] { (cash.GAccVakhId, 800m, 0m), (acc.GDarjID, 0m, 800m) }, Rows(vk.GSanadId));
            // The cheque in status "6" is returned by the "" status list.
            Assert.Equal("6", Listed("", id).CheckStatus);
            Assert.Equal("1403/06/05", ChkdDAL.GetFirstVakhastFromBank(p));

            // Undo restores the status of the previous row ("1") and clears the protest date.
            bll.Delete_VakhastChkd(vk, Of(vk), User);
            ChkdModel back = Listed("1", id);
            Assert.Equal(("1", ""), (back.CheckStatus, back.VakhastFromBankDate));

            back.CheckStatus = "5";
            back.VakhastFromCustomerDate = "1403/06/07";
            TransChkdMasterModel vc = Master(125);
            // The customer variant takes an extra id, and its undo also restores "1" rather than a
            // fixed base status.
            bll.Insert_Update_VakhastChkdCustomer(vc, L(back), L<ChkdModel>(), Guid.NewGuid());
            Assert.Equal("5", Status(id));
            bll.Delete_VakhastChkdCustomer(vc, Of(vc), User);
            Assert.Equal("1", Status(id));
        }

        [Fact]
        public void ReturnToCustomer_GuaranteeChequeGoesThroughTheGuaranteeAccounts()
        {
            CashModel cash = NewCash();
            Guid id = Receive(cash, 900, 3), moin = Guid.NewGuid(), benefit = Guid.NewGuid(), entezam = Guid.NewGuid();
            ChkdModel c = Listed("", id);
            c.CheckStatus = "7";
            c.ReturnToCustomerDate = "1403/05/20";
            // An empty account model is passed because this path posts no bank row.
            c.AccountNo = new AccountNoModel();
            TransChkdMasterModel rt = new TransChkdMasterBLL().Insert_Update_ReturnToCustomer(Master(126), L(c), L<ChkdModel>(), moin, benefit, entezam);
            // The guarantee cheque is debited to the entezam account and credited to the benefit
            // account; the moin id does not appear in the rows.
            Assert.Equal(new[] { (entezam, 900m, 0m), (benefit, 0m, 900m) }, Rows(rt.GSanadId));

            new TransChkdMasterBLL().Delete_ReturnToCustomer(rt, Of(rt), User);
            // Undo clears both the status and the return date to "".
            Assert.Equal(("", ""), (Status(id), Listed("", id).ReturnToCustomerDate));
        }

        [Fact]
        public void ApprovedVoucher_BlocksUndoInTheTraditionalEditionAndNothingChanges()
        {
            CashModel cash = NewCash();
            Guid id = Receive(cash, 650);
            ChkdModel c = Listed("", id);
            c.CheckStatus = "1";
            c.AccountNo = NewAccount();
            TransChkdMasterBLL bll = new TransChkdMasterBLL();
            TransChkdMasterModel dj = bll.Insert_Update_DarJarian(Master(120), L(c), L<ChkdModel>());
            // Marks the voucher approved directly in tblSanad.
            Sql("UPDATE tblSanad SET Status = '1' WHERE GSanadID = @GSanadId", dj);
            // SystemType is static, so it is saved here and restored in finally; otherwise every
            // later test would run under the Argess edition.
            Aplus edition = AHelper.SystemType;
            try
            {
                AHelper.SystemType = Aplus.Argess;
                // Under the Argess edition, undoing an operation whose voucher is approved throws.
                Assert.ThrowsAny<Exception>(() => bll.Delete_DarJarian(dj, Of(dj), User));
            }
            finally
            {
                AHelper.SystemType = edition;
            }
            // The failed delete leaves the status and the header as they were.
            Assert.Equal("1", Status(id));
            Assert.NotNull(bll.Select(dj));
        }

        [Fact]
        public void CashDateAndDueDate_MoveAndUndo()
        {
            CashModel from = NewCash(), to = NewCash();
            Guid id = Receive(from, 1200);
            TransChkdMasterBLL bll = new TransChkdMasterBLL();

            ChkdModel c = Listed("", id);
            // The old cash box, the new one and the source id on the header are all set. The
            // voucher moves 1200 from the source box's GAccDarID to the target's.
            c.OldCash = c.Cash;
            c.Cash = to;
            c.GCashID = to.GCashID;
            c.CashDate = "1403/05/15";
            TransChkdMasterModel move = Master(127);
            move.GSrcCashId = from.GCashID;
            bll.Insert_Update_CashDate(move, L(c), L<ChkdModel>());
            Assert.Equal(new[] { (to.GAccDarID, 1200m, 0m), (from.GAccDarID, 0m, 1200m) }, Rows(move.GSanadId));
            Assert.Equal(to.GCashID, Listed("", id).GCashID);
            // Undo puts the cheque back in the source box and clears CashDate.
            bll.Delete_CashDate(move, Of(move), User);
            Assert.Equal((from.GCashID, ""), (Listed("", id).GCashID, Listed("", id).CashDate));

            ChkdModel d = Listed("", id);
            d.SarDate = "1403/09/01";
            TransChkdMasterModel due = Master(128);
            // Changes the due date from "1403/06/01", set by Receive, to "1403/09/01".
            bll.Insert_Update_SardDte(due, L(d), L<ChkdModel>());
            Assert.Equal("1403/09/01", Listed("", id).SarDate);
            ChkdModel j = Listed("", id);
            j.CheckStatus = "1";
            j.AccountNo = NewAccount();
            // A later DarJarian step and its undo in between show that undoing that step returns
            // the status to "" without touching the changed due date.
            TransChkdMasterModel dj = bll.Insert_Update_DarJarian(Master(120), L(j), L<ChkdModel>());
            bll.Delete_DarJarian(dj, Of(dj), User);
            Assert.Equal("", Status(id));
            // Undoing the due-date change restores the date the cheque was received with.
            bll.Delete_SarDate(due, Of(due), User);
            Assert.Equal("1403/06/01", Listed("", id).SarDate);
        }

        [Fact]
        public void Transfer_InsertOrUpdateListAndSentStatus()
        {
            CashModel cash = NewCash();
            Guid id = Receive(cash, 400), sanad = Guid.NewGuid(), sub4 = Guid.NewGuid(), sub5 = Guid.NewGuid();
            TransChkdMasterModel m = Master(129);
            // The header, its voucher and rows are built fully in memory with caller-chosen ids,
            // as InsertUpdate expects for a transfer.
            m.GTransChkdMasterId = Guid.NewGuid();
            m.GSanadId = sanad;
            ChkdModel c = Listed("", id);
            c.CheckStatus = "1";
            m.LstChkd.Add(c);
            m.LstTransChkd.Add(new TransChkdModel { GTransChkdID = Guid.NewGuid(), GTransChkdMasterId = m.GTransChkdMasterId, GChkdID = id, RowId = 1, CheckStatus = "1", OperKind = 129, FinancialYear = 1403 });
            m.Sanad = new SanadModel { GSanadID = sanad, SanadDate = "1403/05/10", GOperID = m.GTransChkdMasterId, OperKind = 129 };
            m.Sanad.lstSanadrad.Add(new SanadradModel { GAccID = Guid.NewGuid(), Debit = 400 });
            m.Sanad.lstSanadrad.Add(new SanadradModel { GAccID = Guid.NewGuid(), Credit = 400, GSubDetailID = sub4 });
            TransChkdMasterBLL bll = new TransChkdMasterBLL();
            // The two ids given after the user are sub4 and sub5; the assertions after the second
            // save show the saved voucher rows end up with sub5 in GSubDetailID5.
            Assert.True(bll.InsertUpdate(m, User, sub4, sub5));
            // The second save gives the transaction row a new id. Afterwards exactly one row is
            // still listed, so it replaces the row rather than adding one.
            m.LstTransChkd[0].GTransChkdID = Guid.NewGuid();
            Assert.True(bll.InsertUpdate(m, User, sub4, sub5));

            TransChkdMasterModel sent = bll.SelectForTransfer().Single(x => x.GTransChkdMasterId == m.GTransChkdMasterId);
            // The stored number is "1", not the "12" set by Master.
            Assert.Equal("1", sent.TransChkdNo);
            Assert.Equal(id, Assert.Single(sent.LstTransChkd).GChkdID);
            Assert.Equal(id, Assert.Single(sent.LstChkd).GChkdID);
            Assert.Equal(new[] { sub5, sub5 }, sent.Sanad.lstSanadrad.Select(r => r.GSubDetailID5));
            Assert.Equal("1", Status(id));

            // Once marked sent with 1, the header drops out of SelectForTransfer.
            bll.UpdateSentStatus(m, 1);
            Assert.DoesNotContain(bll.SelectForTransfer(), x => x.GTransChkdMasterId == m.GTransChkdMasterId);
        }

        [Fact]
        public void ReturnFromSupplier_BackInHandAndKeptThereWhenALaterStepIsUndone()
        {
            CashModel cash = NewCash();
            AccountNoModel acc = NewAccount();
            Guid id = Receive(cash, 600), moin = Guid.NewGuid();
            // Status "8" is set by raw SQL.
            Sql("UPDATE tblChkd SET CheckStatus = '8' WHERE GChkdID = @id", new { id });
            TransChkdMasterBLL bll = new TransChkdMasterBLL();
            ChkdModel r = Listed("8", id);
            r.CheckStatus = "";
            r.AccountNo = new AccountNoModel();
            // Bringing the cheque back sets status "". The voucher debits the cash box's GAccDarID
            // and credits the moin account with 600.
            TransChkdMasterModel back = bll.Insert_Update_ReturnChkdFromCustomer(Master(127), L(r), L<ChkdModel>(), moin);
            Assert.Equal(new[] { (cash.GAccDarID, 600m, 0m), (moin, 0m, 600m) }, Rows(back.GSanadId));

            ChkdModel c = Listed("", id);
            c.CheckStatus = "1";
            c.AccountNo = acc;
            TransChkdMasterModel dj = bll.Insert_Update_DarJarian(Master(120), L(c), L<ChkdModel>());
            // Undoing a later DarJarian step leaves the cheque at "" and does not restore "8".
            bll.Delete_DarJarian(dj, Of(dj), User);
            Assert.Equal("", Status(id));
        }

        [Fact]
        public void Cashing_ReceivedChequesIntoTheCashBoxAndUndo()
        {
            CashModel cash = NewCash(), into = NewCash();
            Guid id = Receive(cash, 3000);
            ChkdModel c = Listed("", id);
            c.NaghdDate = "1403/05/12";
            c.AccountNo = new AccountNoModel();
            // CashPrice 2900 plus the fee 100 equals the cheque's 3000. The voucher debits the
            // target box 2900 and the fee account 100, and credits the source box's GAccDarID with
            // 3000.
            PassChkdModel pass = new PassChkdModel { CashPrice = 2900, Cash = into, KarmozdPrice = 100, GKarmozdAccID = Guid.NewGuid() };
            PassChkdBLL bll = new PassChkdBLL();
            TransChkdMasterModel m = bll.Insert_Update(Master(121), pass, L(c), L<ChkdModel>());
            Assert.Equal(new[] { (into.GAccID, 2900m, 0m), (pass.GKarmozdAccID, 100m, 0m), (cash.GAccDarID, 0m, 3000m) }, Rows(m.GSanadId));
            Assert.Equal("2", Status(id));

            // Delete takes the pass model as well and loads the cheques with 121 as the second
            // argument.
            bll.Delete(m, pass, ChkdDAL.SelectAllByTransChkdMasterId(m.GTransChkdMasterId, 121), User);
            // Undo clears the status and NaghdDate.
            Assert.Equal(("", ""), (Status(id), Listed("", id).NaghdDate));
            Assert.Null(SanadData.Select(m.GSanadId));
        }

        [Fact]
        public void IssuedChequePass_YearMonthDetailMadeOnceReadListEditDelete()
        {
            AccountNoModel acc = NewAccount(true);
            Guid yearMonth = Guid.NewGuid();
            // Adds the detail group with GroupTypeCode 7 that year-month sub-details are created
            // under.
            Sql("INSERT INTO tblDetailGroup (GDetailID, DetailName, GroupTypeCode) VALUES (@yearMonth, 'سال و ماه', 7)", new { yearMonth });
            CheckDetailBLL leaves = new CheckDetailBLL();
            // Both leaves are already issued (status "1") and dated in month 07 of 1403.
            Guid l1 = leaves.Insert(new CheckDetailModel { CheckSerial = 7001, GAccountId = acc.GAccountId, CheckStatus = "1", CheckPrice = 500, CheckDate = "1403/07/15" });
            Guid l2 = leaves.Insert(new CheckDetailModel { CheckSerial = 7002, GAccountId = acc.GAccountId, CheckStatus = "1", CheckPrice = 300, CheckDate = "1403/07/20" });

            ChkpPassBLL bll = new ChkpPassBLL();
            ChkpPassModel pass = new ChkpPassModel { PassDate = "1403/07/25", Description = "پاس مهر", CreatedBy = User };
            pass.lstCheckDetailM = leaves.SelectAll().Where(l => l.GSerialId == l1 || l.GSerialId == l2).ToList();
            // The arguments 1 and 2 are passed as given.
            Guid id = bll.Insert(pass, 1, 2);

            ChkpPassModel read = bll.Select(new ChkpPassModel { GPassID = id }, 0);
            // Both leaves fall in the same month, so a single sub-detail with code "140307" is
            // looked up from the two leaf dates.
            Guid month = SubDetailGroupDAL.SelectByDetailID_SubDetailCode(yearMonth, "140307");
            Assert.NotEqual(Guid.Empty, month);
            // Each leaf gives a debit on the account's GAccID carrying that sub-detail and a
            // credit on its bank with no sub-detail, in leaf order.
            Assert.Equal(new[] { (acc.GAccID, 500m, 0m, month), (acc.GBankID, 0m, 500m, Guid.Empty), (acc.GAccID, 300m, 0m, month), (acc.GBankID, 0m, 300m, Guid.Empty) },
                read.SanadM.lstSanadrad.Select(r => (r.GAccID, r.Debit, r.Credit, r.GSubDetailID5)));
            Assert.Equal(new[] { "2", "2" }, read.lstCheckDetailM.Select(l => l.CheckStatus));
            Assert.Contains(bll.SelectAll(1403), p => p.GPassID == id);

            read.lstCheckDetailM.RemoveAt(1);
            // The voucher model is replaced before Update; afterwards the voucher has only the two
            // rows of the remaining leaf.
            read.SanadM = new SanadModel();
            read.LastUpdatedBy = User;
            bll.Update(read, 1, 2);
            // The leaf removed from the pass returns to status "1".
            Assert.Equal("1", Leaf(l2).CheckStatus);
            Assert.Equal(2, SanadData.Select(read.GSanadID).lstSanadrad.Count);

            // Delete returns the remaining leaf to "1", deletes the voucher and unlinks every leaf
            // from the pass.
            bll.Delete(read, User);
            Assert.Equal("1", Leaf(l1).CheckStatus);
            Assert.Null(SanadData.Select(read.GSanadID));
            Assert.Empty(leaves.SelectByPassID(id));
        }

        [Fact]
        public void IssuedChequeCancel_PartyFromThePaymentVoucherEditDelete()
        {
            AccountNoModel acc = NewAccount();
            Guid payment = Guid.NewGuid(), party = Guid.NewGuid(), partyDetail = Guid.NewGuid();
            // The payment detail row names the party account and its detail that the cancel
            // voucher is credited to.
            PardakhtDetailDAL.Insert(new PardakhtDetailModel { GPardakhtID = payment, GAccID = party, GTafzilID = partyDetail, Price = 900 });
            new CheckDetailBLL().Insert(new CheckDetailModel { CheckSerial = 8001, GAccountId = acc.GAccountId, CheckStatus = "1", CheckPrice = 900, GOperID = payment, OperKind = 119 });
            // A second leaf with the same serial on another account, used to check that cancelling
            // by serial does not touch it.
            Guid sameSerial = new CheckDetailBLL().Insert(new CheckDetailModel { CheckSerial = 8001, GAccountId = NewAccount().GAccountId, CheckStatus = "1", CheckPrice = 400 });

            PardakhtDetailModel paidTo = new PardakhtDetailBLL().SelectForEbtalChkp(payment);
            ChkpEbtalModel e = new ChkpEbtalModel { EbtalDate = "1403/08/01", CheckSerial = 8001, CheckPrice = 900, OperKind = 131, Description = "ابطال چک 8001", GAccID = acc.GAccID,
                GParAccID = paidTo.GAccID, GParSubDetailId = paidTo.GTafzilID, CreatedBy = User };
            ChkpEbtalBLL bll = new ChkpEbtalBLL();
            Guid id = bll.Insert(e, 1, 2);
            // The voucher debits the account's GAccID and credits the party with 900.
            Assert.Equal(new[] { (acc.GAccID, 900m, 0m), (party, 0m, 900m) }, Rows(e.GSanadID));
            // The leaf tied to the payment ends with the same status name that EbtalCheck gave in
            // the leaf test.
            Assert.Equal("باطل شده", new CheckDetailBLL().Fetch_CheckStatusName(new CheckDetailBLL().SelectAll(119, payment)[0].GSerialId));
            Assert.Equal("1", Leaf(sameSerial).CheckStatus);

            ChkpEbtalModel read = bll.SelectNew(id);
            Assert.Equal((8001, e.GSanadID), (read.CheckSerial, read.GSanadID));
            Assert.Contains(bll.SelectAllFull(131), x => x.GEbtalID == id);
            read.EbtalDate = "1403/08/03";
            read.SanadM = new SanadModel();
            // Changing only the date and saving updates the voucher's date.
            bll.Update(read, 1, 2);
            Assert.Equal("1403/08/03", SanadData.Select(e.GSanadID).SanadDate);

            bll.Delete(read, User);
            // Delete returns the leaf to "1", removes the voucher, and SelectNew then gives null.
            Assert.Equal("1", new CheckDetailBLL().SelectAll(119, payment)[0].CheckStatus);
            Assert.Null(SanadData.Select(e.GSanadID));
            Assert.Null(bll.SelectNew(id));
        }

        [Fact]
        public void BankToCash_LeafCashedIntoTheCashBoxReadListEditDelete()
        {
            AccountNoModel acc = NewAccount();
            CashModel cash = NewCash();
            CheckDetailBLL leaves = new CheckDetailBLL();
            Guid l1 = leaves.Insert(new CheckDetailModel { CheckSerial = 9001, GAccountId = acc.GAccountId, CheckStatus = "0" });
            Guid l2 = leaves.Insert(new CheckDetailModel { CheckSerial = 9002, GAccountId = acc.GAccountId, CheckStatus = "0" });
            // Status "5" is applied to the chosen leaf. The voucher debits the cash box's GAccID
            // and credits the bank.
            BankToCashChkpModel m = new BankToCashChkpModel { BankToCashDate = "1403/04/02", GSerialID = l1, Description = "برداشت برای صندوق", GCashID = cash.GCashID, CashM = cash,
                CheckPrice = 2500, CheckFor = "خودم", CheckDate = "1403/04/02", CheckStatus = "5", OperKind = 132, GBankID = acc.GBankID };
            BankToCashChkpBLL bll = new BankToCashChkpBLL();
            Guid id = bll.Insert(m, 1, 2);

            BankToCashChkpModel read = bll.Select(id);
            Assert.Equal(new[] { (cash.GAccID, 2500m, 0m), (acc.GBankID, 0m, 2500m) }, Rows(read.GSanadID));
            Assert.Equal(("5", 2500d, acc.GBankID, cash.CashName), (read.CheckStatus, read.CheckPrice, read.GBankID, read.CashM.CashName));
            Assert.Contains(bll.SelectAll(1403), x => x.GBankToCashID == id);

            BankToCashChkpModel edit = bll.Select(id);
            edit.GSerialID = l2;
            edit.CheckPrice = 2700;
            edit.CheckStatus = "5";
            edit.SanadM = new SanadModel();
            // Update is given the new and the old model. Switching leaves returns l1 to "0" and
            // moves "5" to l2, and the first voucher row follows the new price of 2700.
            bll.Update(edit, read, 1, 2);
            Assert.Equal(("0", "5"), (Leaf(l1).CheckStatus, Leaf(l2).CheckStatus));
            Assert.Equal(2700m, Rows(read.GSanadID)[0].Item2);

            // Deleting returns the current leaf l2 to "0" and removes the voucher and the record.
            bll.Delete(bll.Select(id), User);
            Assert.Equal("0", Leaf(l2).CheckStatus);
            Assert.Null(SanadData.Select(read.GSanadID));
            Assert.Null(bll.Select(id));
        }
    }
}
