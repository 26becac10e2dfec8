/*
 * Exercises the business classes behind form metadata against a real database through
 * DatabaseTest. The areas covered are form numbering settings, per-language form, control and
 * grid-column layouts, per-user GridEX column layouts, and the links from forms to accounts and to
 * babat rows, plus the babat and user-babat tables themselves. Each test writes rows through a BLL
 * class and reads them back through the same or a sibling class, so a pass depends on both the
 * write and read paths. Assertions that count every row, such as Assert.Single or Assert.Empty on
 * SelectAll, assume those tables hold no other rows when the test starts.
 */
using System.Data;
using System.Data.SqlClient;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    public class FormsTests : DatabaseTest
    {
        public FormsTests(DatabaseFixture f) : base(f) { }

        [Fact]
        public void Forms_RegisterReadListEdit()
        {
            FormsBLL bll = new FormsBLL();
            // Insert returns the new FormsID as an int. The two inserts use FormCode 20 first and
            // 10 second so that the ordering check below cannot pass by insertion order alone.
            int first = bll.Insert(new FormsModel { FormCode = 20, FormName = "دریافت", FirstNo = 1000, ResetCounter = true, OperKind = 1 });
            int second = bll.Insert(new FormsModel { FormCode = 10, FormName = "پرداخت", FirstNo = 1, OperKind = 2 });
            // The ids are expected to be consecutive, so the two inserts must not be separated by
            // any other insert into the forms table.
            Assert.Equal(second, first + 1);

            FormsModel read = bll.Select(new FormsModel { FormsID = first });
            // Comparing tuples checks all four stored fields in one assertion and reports them
            // together on failure.
            Assert.Equal(("دریافت", 1000, true, 1), (read.FormName, read.FirstNo, read.ResetCounter, read.OperKind));
            // The second-inserted form is expected first, so this depends on the ordering
            // SelectAll applies and not on the order the rows were inserted.
            Assert.Equal(new[] { "پرداخت", "دریافت" }, bll.SelectAll().Select(x => x.FormName));

            read.FirstNo = 5000;
            read.ResetCounter = false;
            // Update takes a list of forms, so a single edit is wrapped in a one-item list.
            bll.Update(new List<FormsModel> { read });
            // read still carries the FormsID it was loaded with, so it can be passed straight back
            // as the lookup key.
            FormsModel edited = bll.Select(read);
            Assert.Equal((5000, false), (edited.FirstNo, edited.ResetCounter));
        }

        [Fact]
        public void FormsProperties_RegisterReadFindListEditDelete()
        {
            FormsPropertiesBLL bll = new FormsPropertiesBLL();
            // Both rows share the FormName "frmBank" and differ only by LanguageID (1 and 2),
            // which lets the name-only and name-plus-language lookups below be told apart.
            int fa = bll.Insert(new FormsPropertiesModel { FormName = "frmBank", Text = "بانک", Width = 400, Height = 300, LanguageID = 1 });
            int en = bll.Insert(new FormsPropertiesModel { FormName = "frmBank", Text = "Bank", Width = 400, Height = 300, LanguageID = 2 });

            Assert.Equal("بانک", bll.Select(new FormsPropertiesModel { FormsPropertiesID = fa }).Text);
            // With two rows under the same name, SelectByName is expected to return the LanguageID
            // 1 row.
            Assert.Equal(fa, bll.SelectByName("frmBank").FormsPropertiesID);
            Assert.Equal("Bank", bll.SelectByName_LanguageID("frmBank", 2).Text);
            Assert.Equal(en, Assert.Single(bll.SelectAllByLanguageID(2)).FormsPropertiesID);
            // xUnit's Subset takes the superset first, so this requires both new ids to be among
            // all rows while tolerating rows from other tests.
            Assert.Subset(bll.SelectAll().Select(x => x.FormsPropertiesID).ToHashSet(), new HashSet<int> { fa, en });

            FormsPropertiesModel edit = bll.Select(new FormsPropertiesModel { FormsPropertiesID = en });
            edit.Width = 640;
            bll.Update(edit);
            Assert.Equal(640, bll.Select(edit).Width);

            bll.Delete(edit);
            // After Delete, Select is expected to return null rather than throw.
            Assert.Null(bll.Select(edit));
        }

        [Fact]
        public void FormsProperties_DeleteIsRefusedWhileTheFormHasControls()
        {
            FormsPropertiesBLL bll = new FormsPropertiesBLL();
            // Two control rows are attached to the form below so that it has children when the
            // delete is attempted.
            int id = bll.Insert(new FormsPropertiesModel { FormName = "frmCash", LanguageID = 1 });
            new FormControlsPropertiesBLL().Insert(new FormControlsPropertiesModel { ControlName = "txtName", FormsPropertiesID = id, LanguageID = 1 });
            new FormControlsPropertiesBLL().Insert(new FormControlsPropertiesModel { ControlName = "txtCode", FormsPropertiesID = id, LanguageID = 1 });

            // No exception is expected here; the refusal shows only in the row still being present
            // on the next line.
            bll.Delete(new FormsPropertiesModel { FormsPropertiesID = id });
            Assert.NotNull(bll.Select(new FormsPropertiesModel { FormsPropertiesID = id }));
        }

        /// <summary>
        /// Builds one language-1 layout for "frmChkd" with a GridEX control per tuple and a grid
        /// column per name. ColumnText is text plus the column name, so "چک" with "CheckNo" gives
        /// "چکCheckNo". Putting the form text into every column lets a second save with new text
        /// prove that kept columns were rewritten.
        /// </summary>
        private static FormsPropertiesModel Layout(string text, params (string Control, string[] Columns)[] controls)
        {
            return new FormsPropertiesModel
            {
                FormName = "frmChkd", Text = text, Width = 800, Height = 600, LanguageID = 1,
                lstFormControlsProperties = controls.Select(c => new FormControlsPropertiesModel
                {
                    ControlName = c.Control, Text = c.Control, LanguageID = 1, ControlType = "GridEX",
                    lstFormGridProperties = c.Columns.Select(n => new FormGridPropertiesModel { ColumnName = n, ColumnText = text + n, LanguageID = 1 }).ToList()
                }).ToList()
            };
        }

        [Fact]
        public void FormsProperties_SaveLayout_UpdatesKeptAndDeletesDroppedControlsAndColumns()
        {
            FormsPropertiesBLL bll = new FormsPropertiesBLL();
            // The first save has three controls: grdChkd with three columns, grdOld with the
            // single column "X", and txtDesc with none.
            bll.Insert_Update(Layout("چک", ("grdChkd", new[] { "CheckNo", "SarDate", "CheckPrice" }), ("grdOld", new[] { "X" }), ("txtDesc", new string[0])));
            FormsPropertiesModel form = bll.SelectByName_LanguageID("frmChkd", 1);
            FormControlsPropertiesModel grid = new FormControlsPropertiesBLL().SelectByFormsPropertiesID(form.FormsPropertiesID).Single(c => c.ControlName == "grdChkd");
            // The id of grdOld's only column is captured now because the control is gone after the
            // next save and could not be looked up by name any more.
            int oldGridColumn = new FormGridPropertiesBLL().SelectByFormControlsPropertiesID(new FormControlsPropertiesBLL().SelectByFormsPropertiesID(form.FormsPropertiesID).Single(c => c.ControlName == "grdOld").FormControlsPropertiesID).Single().FormGridPropertiesID;

            // The second save drops grdOld and the SarDate column and changes the text, so every
            // kept column's ColumnText changes too.
            bll.Insert_Update(Layout("چک دریافتی", ("grdChkd", new[] { "CheckNo", "CheckPrice" }), ("txtDesc", new string[0])));

            FormsPropertiesModel saved = bll.SelectByName_LanguageID("frmChkd", 1);
            // An unchanged FormsPropertiesID shows that Insert_Update matched the existing form by
            // name and language instead of adding a second form.
            Assert.Equal((form.FormsPropertiesID, "چک دریافتی"), (saved.FormsPropertiesID, saved.Text));
            List<FormControlsPropertiesModel> controls = new FormControlsPropertiesBLL().SelectByFormsPropertiesID(saved.FormsPropertiesID);
            Assert.Equal(new[] { "grdChkd", "txtDesc" }, controls.Select(c => c.ControlName));
            // The kept grid keeps its original FormControlsPropertiesID, so kept controls are
            // updated in place rather than deleted and re-added.
            Assert.Equal(grid.FormControlsPropertiesID, controls[0].FormControlsPropertiesID);
            List<FormGridPropertiesModel> columns = new FormGridPropertiesBLL().SelectByFormControlsPropertiesID(grid.FormControlsPropertiesID);
            // Only CheckNo and CheckPrice remain, and both carry the new text prefix "چک دریافتی".
            Assert.Equal(new[] { "CheckNo:چک دریافتیCheckNo", "CheckPrice:چک دریافتیCheckPrice" }, columns.Select(c => c.ColumnName + ":" + c.ColumnText));
            // grdOld's column is expected to be removed together with its control.
            Assert.Null(new FormGridPropertiesBLL().Select(new FormGridPropertiesModel { FormGridPropertiesID = oldGridColumn }));
        }

        [Fact]
        public void FormsProperties_GridExLayoutPerUser()
        {
            FormsPropertiesBLL bll = new FormsPropertiesBLL();
            Guid user = Guid.NewGuid(), other = Guid.NewGuid();
            // Local builder for one column of the "grdBank" grid on "frmBank", visible, with the
            // given width and Position.
            FormGridExPropertiesModel Col(string key, int width, int pos) => new FormGridExPropertiesModel { NameSpace = "ZalnoNix.UI", FormName = "frmBank", GridName = "grdBank", ColumnKey = key, Width = width, Visible = true, Position = pos };

            bll.Insert_UpdateGridEx(new List<FormGridExPropertiesModel> { Col("BankName", 100, 1), Col("ReportFileName", 80, 0) }, user);
            // This second save for the same user lists only BankName (now 150 wide) and leaves out
            // ReportFileName.
            bll.Insert_UpdateGridEx(new List<FormGridExPropertiesModel> { Col("BankName", 150, 1) }, user);
            // A different user saves BankName at width 50, which must not touch the first user's
            // layout.
            bll.Insert_UpdateGridEx(new List<FormGridExPropertiesModel> { Col("BankName", 50, 0) }, other);

            FormPropertyTemplatesModel tmpl = bll.SelectDefualtTemplate("ZalnoNix.UI", "frmBank", user);
            List<FormGridExPropertiesModel> cols = bll.SelectGridExProperties(tmpl.GTmplID);
            // ReportFileName survives at 80, so a save updates the columns it lists and keeps the
            // ones it omits. The expected order follows Position, 0 before 1.
            Assert.Equal(new[] { "ReportFileName:80", "BankName:150" }, cols.Select(c => c.ColumnKey + ":" + c.Width));
            // The other user is expected to see only their own single column.
            Assert.Equal(50, Assert.Single(bll.SelectGridExProperties("ZalnoNix.UI", "frmBank", other)).Width);
            // A form with no saved layout for the user is expected to return no template (null).
            Assert.Null(bll.SelectDefualtTemplate("ZalnoNix.UI", "frmCash", user));
        }

        [Fact]
        public void FormControlsProperties_RegisterReadListEditDelete()
        {
            FormControlsPropertiesBLL bll = new FormControlsPropertiesBLL();
            // FormsPropertiesIDs 9007 and 9008 have no form row inserted by this test, so these
            // inserts are expected to succeed without a parent form.
            int id = bll.Insert(new FormControlsPropertiesModel { ControlName = "btnSave", Text = "ذخیره", LocationLeft = 10, LocationTop = 20, Width = 75, Height = 23, LanguageID = 1, FormsPropertiesID = 9007, ControlType = "Button" });
            bll.Insert(new FormControlsPropertiesModel { ControlName = "btnExit", FormsPropertiesID = 9008, LanguageID = 1 });

            FormControlsPropertiesModel read = bll.Select(new FormControlsPropertiesModel { FormControlsPropertiesID = id });
            Assert.Equal(("ذخیره", 10, 20, 75, "Button"), (read.Text, read.LocationLeft, read.LocationTop, read.Width, read.ControlType));
            Assert.Contains(bll.SelectAll(), c => c.FormsPropertiesID == 9008);
            // Filtering by 9007 must return only the control inserted for that id.
            Assert.Equal(id, Assert.Single(bll.SelectByFormsPropertiesID(9007)).FormControlsPropertiesID);

            read.LocationTop = 40;
            bll.Update(read);
            Assert.Equal(40, bll.Select(read).LocationTop);

            bll.Delete(read);
            Assert.Null(bll.Select(read));
        }

        [Fact]
        public void FormGridProperties_RegisterReadListEditDelete()
        {
            FormGridPropertiesBLL bll = new FormGridPropertiesBLL();
            // As with the controls test, FormControlsPropertiesIDs 9003 and 9004 refer to no
            // inserted control row.
            int id = bll.Insert(new FormGridPropertiesModel { FormControlsPropertiesID = 9003, ColumnName = "CheckNo", ColumnText = "شماره چک", LanguageID = 1 });
            bll.Insert(new FormGridPropertiesModel { FormControlsPropertiesID = 9004, ColumnName = "SarDate", LanguageID = 1 });

            FormGridPropertiesModel read = bll.Select(new FormGridPropertiesModel { FormGridPropertiesID = id });
            Assert.Equal(("CheckNo", "شماره چک"), (read.ColumnName, read.ColumnText));
            Assert.Contains(bll.SelectAll(), c => c.FormControlsPropertiesID == 9004);
            Assert.Equal(id, Assert.Single(bll.SelectByFormControlsPropertiesID(9003)).FormGridPropertiesID);

            read.ColumnText = "Cheque No";
            bll.Update(read);
            Assert.Equal("Cheque No", bll.Select(read).ColumnText);

            bll.Delete(read);
            Assert.Null(bll.Select(read));
        }

        [Fact]
        public void FormsToTblCoding_LinkReadListEditDelete()
        {
            FormsToTblCodingBLL bll = new FormsToTblCodingBLL();
            Guid acc1 = Guid.NewGuid(), acc2 = Guid.NewGuid(), acc3 = Guid.NewGuid();
            // The first call adds links for forms 1 and 2 and passes an empty list as the second
            // argument.
            bll.Insert(new List<FormsToTblCodingModel> { new FormsToTblCodingModel { FormsID = 1, GAccID = acc1 }, new FormsToTblCodingModel { FormsID = 2, GAccID = acc2 } }, new List<int>());
            // Passing FormsID 1 in the second list makes form 1's earlier acc1 link disappear,
            // while form 2's link stays. The next assertions check this as a single link for form
            // 1 and two links overall.
            bll.Insert(new List<FormsToTblCodingModel> { new FormsToTblCodingModel { FormsID = 1, GAccID = acc3, Description = "صندوق" } }, new List<int> { 1 });

            FormsToTblCodingModel link = Assert.Single(bll.SelectByFormsID(1));
            Assert.Equal((acc3, "صندوق"), (link.GAccID, link.Description));
            Assert.Equal(2, bll.SelectAll().Count);

            link.GAccID = acc1;
            bll.Update(link);
            Assert.Equal(acc1, bll.Select(link).GAccID);

            bll.Delete(link);
            Assert.Null(bll.Select(link));
            // DeleteByFormsID removes form 2's remaining link, leaving the table empty.
            bll.DeleteByFormsID(2);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void Babat_RegisterReadListEditDelete()
        {
            BabatBLL bll = new BabatBLL();
            BabatModel babat = new BabatModel { BabatName = "خرید کالا" };
            // Insert returns the new Guid; the later Update and Select on the same babat object
            // rely on Insert also writing that id back into it.
            Guid id = bll.Insert(babat);
            bll.Insert(new BabatModel { BabatName = "اجاره" });

            Assert.Equal("خرید کالا", bll.Select(new BabatModel { GBabatID = id }).BabatName);
            // xUnit's Subset takes the superset first, so both names must appear among all babat
            // rows.
            Assert.Subset(bll.SelectAll().Select(b => b.BabatName).ToHashSet(), new HashSet<string> { "اجاره", "خرید کالا" });

            babat.BabatName = "فروش کالا";
            bll.Update(babat);
            Assert.Equal("فروش کالا", bll.Select(babat).BabatName);

            bll.Delete(babat);
            Assert.Null(bll.Select(babat));
        }

        [Fact]
        public void UserToBabat_LinkListDelete()
        {
            Guid babat = new BabatBLL().Insert(new BabatModel { BabatName = "تنخواه" });
            Guid other = new BabatBLL().Insert(new BabatModel { BabatName = "پیش پرداخت" });
            UserToBabatBLL bll = new UserToBabatBLL();
            Guid user = Guid.NewGuid();
            Guid link = bll.Insert(new UserToBabatModel { GuCode = user, GBabatID = babat });
            bll.Insert(new UserToBabatModel { GuCode = user, GBabatID = other });

            // SelectAll takes a babat id and is expected to list only that babat's single user
            // link.
            Assert.Equal(user, Assert.Single(bll.SelectAll(babat)).GuCode);
            DataTable table = bll.SelectAllByDataSet().Tables[0];
            // The data set's first table is expected to carry BabatName for each link. Rows are
            // sorted ordinally before comparing, so the row order returned does not matter.
            Assert.Equal(new[] { "تنخواه", "پیش پرداخت" }, table.Rows.Cast<DataRow>().Select(r => (string)r["BabatName"]).Order(StringComparer.Ordinal));

            bll.Delete(new UserToBabatModel { GUserToBabatID = link });
            Assert.Empty(bll.SelectAll(babat));
        }

        [Fact]
        public void FormsToBabat_ReplacesAllLinks_AndKeepsTheOldOnesOnError()
        {
            FormsToBabatBLL bll = new FormsToBabatBLL();
            Guid b1 = Guid.NewGuid(), b2 = Guid.NewGuid();
            // The first save links forms 1 and 2.
            bll.Insert(new List<FormsToBabatModel> { new FormsToBabatModel { FormsID = 1, GBabatID = b1 }, new FormsToBabatModel { FormsID = 2, GBabatID = b1 } });
            // This second save with only form 1 is expected to replace every existing link,
            // including form 2's.
            bll.Insert(new List<FormsToBabatModel> { new FormsToBabatModel { FormsID = 1, GBabatID = b2 } });
            Assert.Equal((1, b2), (Assert.Single(bll.SelectAll()).FormsID, bll.SelectAll()[0].GBabatID));

            FormsToBabatModel twice = new FormsToBabatModel { FormsID = 3, GBabatID = b1 };
            // Inserting the same form and babat pair twice is expected to fail with a
            // SqlException.
            Assert.ThrowsAny<SqlException>(() => bll.Insert(new List<FormsToBabatModel> { twice, twice }));
            // The earlier link must still be there after that failure, so the removal of old links
            // is undone together with the failed insert.
            Assert.Equal(b2, Assert.Single(bll.SelectAll()).GBabatID);
        }
    }
}
