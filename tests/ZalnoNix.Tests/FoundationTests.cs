/*
 * Runs insert, read, update and delete round trips for banks, holidays and currency types against
 * the test database. It also checks that a failing insert and an uncompleted TransactionScope both
 * leave no rows behind.
 */
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;
using Xunit;

namespace ZalnoNix.Tests
{
    public class FoundationTests : DatabaseTest
    {
        public FoundationTests(DatabaseFixture fixture) : base(fixture) { }

        [Fact]
        public void BanksAreRegisteredReadListedEditedAndDeleted()
        {
            BankBLL bll = new BankBLL();
            Guid id = bll.Insert(new BankModel { BankName = "ملت", ChequeImage = new byte[] { 1, 2, 3 }, ReportFileName = "mellat.rpt" });
            bll.Insert(new BankModel { BankName = "تجارت" });

            BankModel bank = bll.Select(new BankModel { BankId = id });
            Assert.Equal("ملت", bank.BankName);
            // The cheque image bytes must come back with the same content.
            Assert.Equal(new byte[] { 1, 2, 3 }, bank.ChequeImage);

            bank.BankName = "ملی";
            bll.Update(bank);
            // Names are sorted before comparing, so the assertion does not depend on the order
            // SelectAll returns.
            Assert.Equal(new[] { "تجارت", "ملی" }, bll.SelectAll().Select(b => b.BankName).OrderBy(n => n));

            bll.Delete(bank);
            Assert.Null(bll.Select(bank));
            Assert.Single(bll.SelectAll());
            // A null key model is expected to produce null rather than an exception.
            Assert.Null(bll.Select(null));
        }

        [Fact]
        public void HolidaysAreKeptInTheirOwnTransaction()
        {
            HolidaysBLL bll = new HolidaysBLL();
            HolidaysModel holiday = new HolidaysModel { HolidayDate = "1405/01/01", Description = "نوروز" };
            Guid id = bll.Insert(holiday);
            Assert.Equal("نوروز", bll.Select(new HolidaysModel { HolidaysID = id }).Description);

            holiday.HolidayDate = "1405/01/02";
            bll.Update(holiday);
            Assert.Equal("1405/01/02", bll.Select(holiday).HolidayDate);

            bll.Delete(holiday);
            Assert.Null(bll.Select(holiday));
        }

        [Fact]
        public void FailedHolidayInsertRollsBackAndThrows()
        {
            HolidaysBLL bll = new HolidaysBLL();
            // HolidayDate is left unset, and the insert is expected to fail with a SqlException.
            Assert.Throws<SqlException>(() => bll.Insert(new HolidaysModel { Description = "بدون تاریخ" }));
            // Counting through raw SQL shows that no partial row survived the failed insert.
            Assert.Equal(0L, Convert.ToInt64(Value("SELECT COUNT(*) FROM tblHolidays")));
        }

        [Fact]
        public void CurrencyTypesAreKeptInTransactionScopes()
        {
            CurrencyTypeBLL bll = new CurrencyTypeBLL();
            Guid company = Guid.NewGuid();
            Guid id = bll.Insert(new CurrencyTypeModel { CurrencyTypeName = "دلار", CurrencyTypeEName = "USD", GCompanyID = company });
            bll.Insert(new CurrencyTypeModel { CurrencyTypeName = "یورو", CurrencyTypeEName = "EUR", GCompanyID = company });

            CurrencyTypeModel dollar = bll.Select(new CurrencyTypeModel { GCurrencyTypeID = id });
            Assert.Equal(company, dollar.GCompanyID);
            dollar.CurrencyTypeName = "دلار آمریکا";
            bll.Update(dollar);
            Assert.Equal("دلار آمریکا", bll.Select(dollar).CurrencyTypeName);
            // The lookup list is expected to hold exactly the two currencies inserted above.
            Assert.Equal(2, bll.SelectAllForLookUp().Count);

            bll.Delete(dollar);
            Assert.Equal(new[] { "یورو" }, bll.SelectAll().Select(c => c.CurrencyTypeName));
        }

        [Fact]
        public void WorkInAnUncompletedTransactionScopeIsRolledBack()
        {
            // Disposing the scope without calling Complete aborts the ambient transaction. The
            // assertion below shows that the DAL insert enlisted in it and was rolled back.
            using (new System.Transactions.TransactionScope())
            {
                CurrencyTypeDAL.Insert("پوند", "GBP", Guid.Empty);
            }
            Assert.DoesNotContain(new CurrencyTypeBLL().SelectAll(), c => c.CurrencyTypeName == "پوند");
        }
    }
}
