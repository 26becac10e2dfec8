/*
 * Runs create, read, update and delete against the BLL classes for reference tables, using the
 * database supplied through DatabaseTest. Rows are inserted through each BLL, or through raw Sql
 * where only reads are tested, and the tests assert the stored state after each step. Counts such
 * as Single and Empty after one insert require each table to start empty for the test. Several
 * tests pass a second connection string from OtherDatabase() to the overloads that take one, and
 * then check that the default database was not touched. The last test checks that a failing insert
 * leaves the row count unchanged and that later queries still run.
 */
using System.Data;
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    public class ReferenceDataTests : DatabaseTest
    {
        /// <summary>
        /// One random company id for the whole class; it is written onto rows and compared back,
        /// never looked up.
        /// </summary>
        private static readonly Guid Company = Guid.NewGuid();

        public ReferenceDataTests(DatabaseFixture f) : base(f) { }

        [Fact]
        public void CurrencyRates()
        {
            CurrencyPriceBLL bll = new CurrencyPriceBLL();
            Guid dollar = Guid.NewGuid();
            // The later effective date is inserted first, so the ordering assertion below can tell
            // sorted output from insertion order.
            Guid id = bll.Insert(new CurrencyPriceModel { GCurrencyTypeID = dollar, EffectiveDate = "1403/01/15", Price = 580000.5m, GCompanyID = Company });
            bll.Insert(new CurrencyPriceModel { GCurrencyTypeID = dollar, EffectiveDate = "1402/12/01", Price = 520000m, GCompanyID = Company });

            // Select needs only the key set on the model it is given; the other fields come back
            // from the stored row.
            CurrencyPriceModel rate = bll.Select(new CurrencyPriceModel { GCurrencyPriceID = id });
            Assert.Equal((dollar, "1403/01/15", 580000.5m, Company), (rate.GCurrencyTypeID, rate.EffectiveDate, rate.Price, rate.GCompanyID));
            // A null model gives a null result rather than an exception.
            Assert.Null(bll.Select(null));
            // The result is expected in the reverse of insertion order, so SelectAll must sort on
            // EffectiveDate; these fixed-width strings sort the same as text.
            Assert.Equal(new[] { "1402/12/01", "1403/01/15" }, bll.SelectAll().Select(r => r.EffectiveDate));

            rate.Price = 600000m;
            rate.EffectiveDate = "1403/01/16";
            // Update must write both Price and EffectiveDate, which is why each is read back
            // separately.
            bll.Update(rate);
            Assert.Equal(600000m, bll.Select(rate).Price);
            Assert.Equal("1403/01/16", bll.Select(rate).EffectiveDate);

            bll.Delete(rate);
            // A deleted row comes back as null, not as an empty model, and only the second rate is
            // left.
            Assert.Null(bll.Select(rate));
            Assert.Single(bll.SelectAll());

            // A separate database; every call in this block passes it explicitly.
            string other = OtherDatabase();
            CurrencyPriceModel there = new CurrencyPriceModel { GCurrencyTypeID = dollar, EffectiveDate = "1403/02/01", Price = 1m, GCompanyID = Company };
            // The returned id is assigned back so that Update, Select and Delete on that database
            // can find the row.
            there.GCurrencyPriceID = bll.Insert(there, other);
            Assert.Single(bll.SelectAll(other));
            there.Price = 2m;
            bll.Update(there, other);
            Assert.Equal(2m, bll.Select(there, other).Price);
            bll.Delete(there, other);
            Assert.Empty(bll.SelectAll(other));
            // The default database still holds its single rate, so none of the calls above wrote
            // to it.
            Assert.Single(bll.SelectAll());
        }

        [Fact]
        public void AccountCurrencies()
        {
            Coding2CurrencyTypeBLL bll = new Coding2CurrencyTypeBLL();
            Guid acc = Guid.NewGuid(), dollar = Guid.NewGuid(), euro = Guid.NewGuid();
            Guid id = bll.Insert(new Coding2CurrencyTypeModel { GAccID = acc, GCurrencyTypeID = dollar, GCompanyID = Company });
            // Insert generates the key itself and returns it.
            Assert.NotEqual(Guid.Empty, id);

            Coding2CurrencyTypeModel link = bll.Select(new Coding2CurrencyTypeModel { GCoding2CurrencyTypelID = id });
            Assert.Equal((acc, dollar), (link.GAccID, link.GCurrencyTypeID));
            Assert.Single(bll.SelectAll());

            // Only the currency is moved; the same link row is updated in place rather than
            // replaced.
            link.GCurrencyTypeID = euro;
            bll.Update(link);
            Assert.Equal(euro, bll.Select(link).GCurrencyTypeID);

            bll.Delete(link);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void ProvincesAndCities()
        {
            Guid tehran = Guid.NewGuid(), fars = Guid.NewGuid();
            // Provinces are seeded with SQL because ProvinceBLL is only read from here; the cities
            // below refer to these ids.
            Sql($"INSERT INTO tblProvince (GProvinceID, ProvinceName) VALUES ('{tehran}', 'تهران'), ('{fars}', 'فارس')");
            Assert.Equal(new[] { "تهران", "فارس" }, new ProvinceBLL().SelectAll().Select(p => p.ProvinceName));

            CitiesBLL bll = new CitiesBLL();
            Guid id = bll.Insert(new CitiesModel { GProvinceID = tehran, CityNameFarsi = "تهران", CityNameLatin = "Tehran", CityTelCode = "021", GCompanyID = Company });
            bll.Insert(new CitiesModel { GProvinceID = fars, CityNameFarsi = "شیراز", CityNameLatin = "Shiraz", CityTelCode = "071", GCompanyID = Company });

            CitiesModel city = bll.Select(new CitiesModel { GCitiesID = id });
            Assert.Equal(("تهران", "Tehran", "021"), (city.CityNameFarsi, city.CityNameLatin, city.CityTelCode));
            Assert.Equal(2, bll.SelectAll().Count);
            // SelectAllByProvince filters on GProvinceID, and the second province has exactly one
            // city.
            Assert.Equal("شیراز", Assert.Single(bll.SelectAllByProvince(fars)).CityNameFarsi);

            city.CityNameFarsi = "ورامین";
            city.CityTelCode = "0291";
            bll.Update(city);
            Assert.Equal(("ورامین", "0291"), (bll.Select(city).CityNameFarsi, bll.Select(city).CityTelCode));

            bll.Delete(city);
            // Deleting the only city of the first province leaves its list empty.
            Assert.Empty(bll.SelectAllByProvince(tehran));

            string other = OtherDatabase();
            // No CityNameLatin is set, so this insert runs with that field left null.
            CitiesModel there = new CitiesModel { GProvinceID = fars, CityNameFarsi = "مرودشت", CityTelCode = "071", GCompanyID = Company };
            there.GCitiesID = bll.Insert(there, other);
            there.CityNameFarsi = "کازرون";
            bll.Update(there, other);
            Assert.Equal("کازرون", bll.Select(there, other).CityNameFarsi);
            // The default database still lists only its own city for that province, so the insert
            // and update on the other database did not leak into it.
            Assert.Equal("شیراز", Assert.Single(bll.SelectAllByProvince(fars)).CityNameFarsi);
        }

        [Fact]
        public void LookUpLists()
        {
            // Person types are inserted as 2, then 1.
            Sql("INSERT INTO tblPersonType (PersonTypeID, PersonTypeName) VALUES (2, 'حقوقی'), (1, 'حقیقی')");
            Sql("INSERT INTO tblSharingBase (SharingBaseCode, SharingBaseName) VALUES (1, 'مساحت')");
            Sql("INSERT INTO tblCenterBaseType (CenterBaseTypeCode, CenterBaseTypeName) VALUES (1, 'تولیدی')");
            Sql("INSERT INTO tblKalaBonusType (KalaBonusTypeCode, KalaBonusTypeName) VALUES (1, 'درصدی')");
            Sql("INSERT INTO tblTreasuryAutoType (TreasuryAutoTypeCode, TreasuryAutoTypeName) VALUES (1, 'صندوق'), (2, 'بانک')");

            // They come back as 1, then 2, so the query orders the rows itself.
            Assert.Equal(new[] { (1, "حقیقی"), (2, "حقوقی") }, new PersonTypeBLL().SelectAll().Select(p => (p.PersonTypeID, p.PersonTypeName)));
            Assert.Equal("مساحت", Assert.Single(new SharingBaseBLL().SelectAll()).SharingBaseName);
            // No row is inserted for CostKind in this test, yet exactly one is expected, so the
            // database must already hold it.
            Assert.Equal((1, "مشتری"), new CostKindBLL().SelectAll().Select(k => (k.CostKindID, k.CostKindName)).Single());
            Assert.Equal("تولیدی", Assert.Single(new CenterBaseTypeBLL().SelectAll()).CenterBaseTypeName);
            // Contains is used instead of Single, so extra bonus-type rows do not fail this check.
            Assert.Contains(new KalaBonusTypeBLL().SelectAll(), t => t.KalaBonusTypeCode == 1 && t.KalaBonusTypeName == "درصدی");
            Assert.Equal(new[] { 1, 2 }, new TreasuryAutoTypeBLL().SelectAll().Select(t => t.TreasuryAutoTypeCode));
        }

        [Fact]
        public void ProductBonuses()
        {
            // The bonus type row must exist so that the joined dataset below can return its name.
            Sql("INSERT INTO tblKalaBonusType (KalaBonusTypeCode, KalaBonusTypeName) VALUES (7, 'مبلغی')");
            LoyalKalaBonusBLL bll = new LoyalKalaBonusBLL();
            Guid kala = Guid.NewGuid();
            Guid id = bll.Insert(new LoyalKalaBonusModel { GKalaID = kala, KalaBonusTypeCode = 7, BonusValue = 2.5m });

            LoyalKalaBonusModel bonus = bll.Select(new LoyalKalaBonusModel { LoyalKalaBonusId = id });
            Assert.Equal((kala, 7, 2.5m), (bonus.GKalaID, bonus.KalaBonusTypeCode, bonus.BonusValue));
            Assert.Single(bll.SelectAll());
            // SelectAllByDataSet returns raw rows in its first table, joined with the bonus type
            // name that the models do not carry.
            DataRow row = Assert.Single(bll.SelectAllByDataSet().Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("مبلغی", row["KalaBonusTypeName"]);

            bonus.BonusValue = 5m;
            bll.Update(bonus);
            Assert.Equal(5m, bll.Select(bonus).BonusValue);

            bll.Delete(bonus);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void Languages()
        {
            LanguageBLL bll = new LanguageBLL();
            // Languages carry no company id.
            Guid id = bll.Insert(new LanguageModel { LanguageName = "فارسی", LanguageDirection = "rtl" });
            bll.Insert(new LanguageModel { LanguageName = "English", LanguageDirection = "ltr" });

            LanguageModel language = bll.Select(new LanguageModel { LanguageID = id });
            Assert.Equal(("فارسی", "rtl"), (language.LanguageName, language.LanguageDirection));
            Assert.Equal(2, bll.SelectAll().Count);

            language.LanguageName = "پارسی";
            bll.Update(language);
            Assert.Equal("پارسی", bll.Select(language).LanguageName);

            bll.Delete(language);
            // Deleting the first language leaves only the second.
            Assert.Equal("English", Assert.Single(bll.SelectAll()).LanguageName);
        }

        [Fact]
        public void Constants()
        {
            TblConstantBLL bll = new TblConstantBLL();
            TblConstantModel model = new TblConstantModel
            {
                genno = "12345", workno = "411111111111", workname = "شرکت نمونه", bossname = "علی رضایی", addr = "تهران، خیابان آزادی",
                actkind = "بازرگانی", taxfield = "حوزه ۱۲", city = "تهران", gendate = "1390/05/20", genplace = "تهران", tel = "02112345678", GCompanyID = Company
            };
            // The generated id is read back through the cID key below.
            Guid id = bll.Insert(model);

            TblConstantModel constant = bll.Select(new TblConstantModel { cID = id });
            Assert.Equal(("12345", "شرکت نمونه", "1390/05/20", "02112345678", Company), (constant.genno, constant.workname, constant.gendate, constant.tel, constant.GCompanyID));
            Assert.Single(bll.SelectAll());

            constant.bossname = "مریم احمدی";
            constant.addr = "اصفهان";
            bll.Update(constant);
            // genno was not changed, so reading it back confirms that Update keeps fields not
            // touched in the model.
            Assert.Equal(("مریم احمدی", "اصفهان", "12345"), (bll.Select(constant).bossname, bll.Select(constant).addr, bll.Select(constant).genno));

            bll.Delete(constant);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void BitSettings()
        {
            BitSettingBLL bll = new BitSettingBLL();
            // SelectAll returns one model rather than a list, and null while the table is empty.
            Assert.Null(bll.SelectAll());
            Guid id = bll.Insert(new BitSettingModel { SettingBits = 0b1011 });

            Assert.Equal(0b1011, bll.Select(new BitSettingModel { BitSettingId = id }).SettingBits);
            BitSettingModel settings = bll.SelectAll();
            Assert.Equal(id, settings.BitSettingId);

            // 0b1011 | 0b0100 sets the remaining bit: 11 | 4 = 15, which is 0b1111.
            settings.SettingBits |= 0b0100;
            bll.Update(settings);
            // SelectAll returns the same single row, now updated.
            Assert.Equal(0b1111, bll.SelectAll().SettingBits);
        }

        [Fact]
        public void ChequeTypes()
        {
            TblCheckTypeBLL bll = new TblCheckTypeBLL();
            Guid id = bll.Insert(new CheckTypeModel { CheckName = "دسته چک ۲۵ برگی", CheckNo = 25, Description = "عادی", GCompanyID = Company });

            // CheckType is the key field that receives the inserted id.
            CheckTypeModel type = bll.Select(new CheckTypeModel { CheckType = id });
            Assert.Equal(("دسته چک ۲۵ برگی", 25, "عادی"), (type.CheckName, type.CheckNo, type.Description));
            Assert.Single(bll.SelectAll());

            type.CheckNo = 50;
            bll.Update(type);
            Assert.Equal(50, bll.Select(type).CheckNo);

            bll.Delete(type);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void Descriptions()
        {
            SharhBLL bll = new SharhBLL();
            Guid id = bll.Insert(new SharhModel { sharh = "بابت خرید کالا", GCompanyID = Company });

            // GsharhID is the key field for this table.
            SharhModel sharh = bll.Select(new SharhModel { GsharhID = id });
            Assert.Equal(("بابت خرید کالا", Company), (sharh.sharh, sharh.GCompanyID));
            Assert.Single(bll.SelectAll());

            sharh.sharh = "بابت فروش کالا";
            bll.Update(sharh);
            Assert.Equal("بابت فروش کالا", bll.Select(sharh).sharh);

            bll.Delete(sharh);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void BankChequeTemplates()
        {
            // The bank is created directly through BankDAL; its name is what the joined dataset
            // returns below.
            Guid bank = BankDAL.Insert("بانک ملت", null, "Mellat.rpt");
            BankTemplateBLL bll = new BankTemplateBLL();
            // The template markup is stored as a plain string and compared verbatim after the
            // update.
            Guid id = bll.Insert(new BankTemplateModel { BankId = bank, TemplateName = "چک ملت", Template = "<Date X=\"120\" Y=\"15\"/>" });

            BankTemplateModel template = bll.Select(new BankTemplateModel { BankTemplateId = id });
            Assert.Equal((bank, "چک ملت"), (template.BankId, template.TemplateName));
            Assert.Single(bll.SelectAll());
            DataRow row = Assert.Single(bll.SelectAllByDataSet().Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("بانک ملت", row["BankName"]);

            template.Template = "<Date X=\"130\" Y=\"15\"/>";
            bll.Update(template);
            Assert.Equal("<Date X=\"130\" Y=\"15\"/>", bll.Select(template).Template);

            bll.Delete(template);
            Assert.Empty(bll.SelectAll());
        }

        [Fact]
        public void FailedRegistrationStoresNothingAndReleasesTheConnection()
        {
            BankTemplateBLL templates = new BankTemplateBLL();
            int before = templates.SelectAll().Count;
            // A random BankId and a null TemplateName make the insert fail with a SqlException or
            // a subclass, which ThrowsAny accepts.
            Assert.ThrowsAny<SqlException>(() => templates.Insert(new BankTemplateModel { BankId = Guid.NewGuid(), TemplateName = null }));
            // The count is unchanged, so nothing was stored, and the query still runs after the
            // failed call.
            Assert.Equal(before, templates.SelectAll().Count);

            CurrencyPriceBLL rates = new CurrencyPriceBLL();
            int ratesBefore = rates.SelectAll().Count;
            // The same check for currency rates: a null EffectiveDate and no company must fail
            // without leaving a row.
            Assert.ThrowsAny<SqlException>(() => rates.Insert(new CurrencyPriceModel { GCurrencyTypeID = Guid.NewGuid(), EffectiveDate = null, Price = 1m }));
            Assert.Equal(ratesBefore, rates.SelectAll().Count);
        }
    }
}
