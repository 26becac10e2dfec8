/*
 * Reads and writes customer rows in tblCustomer through DbHelper, passing each method's optional
 * connection, transaction and database name straight on. Insert and Insert_Update both end in the
 * private Add, which stores a caller-side Guid key and the next CustomerID number. Update and
 * Insert_Update share the SetColumns text. The three column constants must stay in step with one
 * another and with the property names of the objects handed to DbHelper. Delete and
 * InsertToOtherDB also act on tblCustomerToPerson, whose rows are tied to a customer by
 * GCustomerID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class TblCustomerDAL
    {
        /// <summary>
        /// Add joins this list with Values into an INSERT ... SELECT, so the column order here must
        /// match the parameter order in Values one for one. GCustomerID and CustomerID are not
        /// listed because Add puts them first.
        /// </summary>
        private const string Columns = "CustNo, PreName, CustName, CustomerName, Address, Phone, Phone2, Phone3, Mobile, Mobile2, Mobile3, Mobile4, FaxNo, GSubDetailID, Status, SaleStatus, EshterakNo, Credit, Debit, CompanyName, EconomNo, RegistNo, PostCode, GProvinceID, GCityID, Email, WebSite, CustDesc, CityTelCode, CreditChkd, Semat, UserCount, CallStatus, Ranking, CallWithEmailSend, CallWithTel, CallWithFax, CallWithLetter, GCrmIndustryID, CustTypeCode, CreatedBy, CreatedDate, LastUpdatedBy, LastUpdatedDate, GKnowModeID, GCampainID, uID, NationalID, GCompanyID, GEshterakTypeID, GRouteID, GAreaGeoghrafiID, BirthDate, VisitPriod, CardNo, CustomerTypeCode, CustomerTaxType";
        /// <summary>
        /// Each @ name here must be a property name on the object given to Add. That object is
        /// either the anonymous object from Insert or the TblCustomerModel from Insert_Update.
        /// </summary>
        private const string Values = "@CustNo, @PreName, @CustName, @CustomerName, @Address, @Phone, @Phone2, @Phone3, @Mobile, @Mobile2, @Mobile3, @Mobile4, @FaxNo, @GSubDetailID, @Status, @SaleStatus, @EshterakNo, @Credit, @Debit, @CompanyName, @EconomNo, @RegistNo, @PostCode, @GProvinceID, @GCityID, @Email, @WebSite, @CustDesc, @CityTelCode, @CreditChkd, @Semat, @UserCount, @CallStatus, @Ranking, @CallWithEmailSend, @CallWithTel, @CallWithFax, @CallWithLetter, @GCrmIndustryID, @CustTypeCode, @CreatedBy, @CreatedDate, @LastUpdatedBy, @LastUpdatedDate, @GKnowModeID, @GCampainID, @uID, @NationalID, @GCompanyID, @GEshterakTypeID, @GRouteID, @GAreaGeoghrafiID, @BirthDate, @VisitPriod, @CardNo, @CustomerTypeCode, @CustomerTaxType";
        /// <summary>
        /// Leaves out GCustomerID, which is the WHERE key, and GCompanyID. As a result, Update
        /// never changes a customer's company, while Insert_Update appends GCompanyID itself.
        /// </summary>
        private const string SetColumns = "CustNo = @CustNo, PreName = @PreName, CustName = @CustName, CustomerName = @CustomerName, Address = @Address, Phone = @Phone, Phone2 = @Phone2, Phone3 = @Phone3, Mobile = @Mobile, Mobile2 = @Mobile2, Mobile3 = @Mobile3, Mobile4 = @Mobile4, FaxNo = @FaxNo, GSubDetailID = @GSubDetailID, Status = @Status, SaleStatus = @SaleStatus, EshterakNo = @EshterakNo, Credit = @Credit, Debit = @Debit, CompanyName = @CompanyName, EconomNo = @EconomNo, RegistNo = @RegistNo, PostCode = @PostCode, GProvinceID = @GProvinceID, GCityID = @GCityID, Email = @Email, WebSite = @WebSite, CustDesc = @CustDesc, CityTelCode = @CityTelCode, CreditChkd = @CreditChkd, Semat = @Semat, UserCount = @UserCount, CallStatus = @CallStatus, Ranking = @Ranking, CallWithEmailSend = @CallWithEmailSend, CallWithTel = @CallWithTel, CallWithFax = @CallWithFax, CallWithLetter = @CallWithLetter, GCrmIndustryID = @GCrmIndustryID, CustTypeCode = @CustTypeCode, CreatedBy = @CreatedBy, CreatedDate = @CreatedDate, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate, GKnowModeID = @GKnowModeID, GCampainID = @GCampainID, uID = @uID, NationalID = @NationalID, GEshterakTypeID = @GEshterakTypeID, GRouteID = @GRouteID, GAreaGeoghrafiID = @GAreaGeoghrafiID, BirthDate = @BirthDate, VisitPriod = @VisitPriod, CardNo = @CardNo, CustomerTypeCode = @CustomerTypeCode, CustomerTaxType = @CustomerTaxType";

        /// <summary>
        /// Makes a new Guid as GCustomerID and writes the row through Add. It returns that same
        /// Guid, so the caller holds the key of the stored row.
        /// </summary>
        public static Guid Insert(string CustNo, string PreName, string CustName, string CustomerName, string Address, string Phone, string Phone2, string Phone3, string Mobile,
            string Mobile2, string Mobile3, string Mobile4, string FaxNo, Guid GSubDetailID, string Status, bool SaleStatus, string EshterakNo, decimal Credit,
            decimal Debit, string CompanyName, string EconomNo, string RegistNo, string PostCode, Guid GProvinceID, Guid GCityID, string Email, string WebSite,
            string CustDesc, string CityTelCode, decimal CreditChkd, string Semat, int UserCount, byte CallStatus, byte Ranking, bool CallWithEmailSend,
            bool CallWithTel, bool CallWithFax, bool CallWithLetter, Guid GCrmIndustryID, byte CustTypeCode, Guid CreatedBy_1, DateTime? CreatedDate,
            Guid LastUpdatedBy_1, DateTime? LastUpdatedDate, Guid GKnowModeID, Guid GCampainID, int uID, string NationalID, Guid GCompanyID, Guid GEshterakTypeID,
            Guid GRouteID, Guid GAreaGeoghrafiID, string BirthDate, int VisitPriod, string CardNo, byte CustomerTypeCode, byte CustomerTaxType,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // CreatedBy_1 and LastUpdatedBy_1 are renamed to CreatedBy and LastUpdatedBy so they
            // match @CreatedBy and @LastUpdatedBy in Values.
            var m = new { GCustomerID = Guid.NewGuid(), CustNo, PreName, CustName, CustomerName, Address, Phone, Phone2, Phone3, Mobile, Mobile2, Mobile3, Mobile4, FaxNo, GSubDetailID, Status, SaleStatus,
                EshterakNo, Credit, Debit, CompanyName, EconomNo, RegistNo, PostCode, GProvinceID, GCityID, Email, WebSite, CustDesc, CityTelCode, CreditChkd, Semat,
                UserCount, CallStatus, Ranking, CallWithEmailSend, CallWithTel, CallWithFax, CallWithLetter, GCrmIndustryID, CustTypeCode, CreatedBy = CreatedBy_1,
                CreatedDate, LastUpdatedBy = LastUpdatedBy_1, LastUpdatedDate, GKnowModeID, GCampainID, uID, NationalID, GCompanyID, GEshterakTypeID, GRouteID,
                GAreaGeoghrafiID, BirthDate, VisitPriod, CardNo, CustomerTypeCode, CustomerTaxType };
            Add(m, SqlCon, SqlTran, DatabaseName);
            return m.GCustomerID;
        }

        /// <summary>
        /// Overwrites every column in SetColumns on the row with this GCustomerID, so the caller
        /// must pass all values, not just the changed ones. GCompanyID is not a parameter and stays
        /// as stored. If the ID is not found, nothing is added.
        /// </summary>
        public static void Update(Guid GCustomerID, string CustNo, string PreName, string CustName, string CustomerName, string Address, string Phone, string Phone2, string Phone3, string Mobile,
            string Mobile2, string Mobile3, string Mobile4, string FaxNo, Guid GSubDetailID, string Status, bool SaleStatus, string EshterakNo, decimal Credit,
            decimal Debit, string CompanyName, string EconomNo, string RegistNo, string PostCode, Guid GProvinceID, Guid GCityID, string Email, string WebSite,
            string CustDesc, string CityTelCode, decimal CreditChkd, string Semat, int UserCount, byte CallStatus, byte Ranking, bool CallWithEmailSend,
            bool CallWithTel, bool CallWithFax, bool CallWithLetter, Guid GCrmIndustryID, byte CustTypeCode, Guid CreatedBy_1, DateTime? CreatedDate,
            Guid LastUpdatedBy_1, DateTime? LastUpdatedDate, Guid GKnowModeID, Guid GCampainID, int uID, string NationalID, Guid GEshterakTypeID, Guid GRouteID,
            Guid GAreaGeoghrafiID, string BirthDate, int VisitPriod, string CardNo, byte CustomerTypeCode, byte CustomerTaxType,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            var m = new { GCustomerID, CustNo, PreName, CustName, CustomerName, Address, Phone, Phone2, Phone3, Mobile, Mobile2, Mobile3, Mobile4, FaxNo, GSubDetailID, Status, SaleStatus,
                EshterakNo, Credit, Debit, CompanyName, EconomNo, RegistNo, PostCode, GProvinceID, GCityID, Email, WebSite, CustDesc, CityTelCode, CreditChkd, Semat,
                UserCount, CallStatus, Ranking, CallWithEmailSend, CallWithTel, CallWithFax, CallWithLetter, GCrmIndustryID, CustTypeCode, CreatedBy = CreatedBy_1,
                CreatedDate, LastUpdatedBy = LastUpdatedBy_1, LastUpdatedDate, GKnowModeID, GCampainID, uID, NationalID, GEshterakTypeID, GRouteID, GAreaGeoghrafiID,
                BirthDate, VisitPriod, CardNo, CustomerTypeCode, CustomerTaxType };
            DbHelper.Execute("UPDATE tblCustomer SET " + SetColumns + " WHERE GCustomerID = @GCustomerID", m, SqlCon, SqlTran, DatabaseName);
        }

        // Updates the customer when it is there (by GCustomerID), else adds it.
        public static void Insert_Update(TblCustomerModel Customer, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A model without a key gets a new Guid, written back onto the caller's object. The
            // UPDATE below then matches no row, and the customer is added under that key.
            if (Customer.GCustomerID == Guid.Empty)
                Customer.GCustomerID = Guid.NewGuid();
            // When DbHelper.Execute returns 0 for this UPDATE, the row is treated as absent and
            // Add inserts it. Unlike Update, this path also writes GCompanyID.
            if (DbHelper.Execute("UPDATE tblCustomer SET " + SetColumns + ", GCompanyID = @GCompanyID WHERE GCustomerID = @GCustomerID", Customer, SqlCon, SqlTran, DatabaseName) == 0)
                Add(Customer, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// CustomerID is computed in the same statement as one above the table's current highest
        /// value. For example, if the highest is 41, the new row gets 42; on an empty table
        /// COALESCE turns the NULL maximum into 0, giving 1. GCustomerID always comes from m.
        /// </summary>
        private static void Add(object m, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            DbHelper.Execute("INSERT INTO tblCustomer (GCustomerID, CustomerID, " + Columns + ") SELECT @GCustomerID, (SELECT COALESCE(MAX(CustomerID), 0) + 1 FROM tblCustomer), " + Values,
                m, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Removes the customer's tblCustomerToPerson rows before the customer row, so no link row
        /// is left pointing at a removed customer.
        /// </summary>
        public static void Delete(Guid GCustomerID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCustomerToPerson WHERE GCustomerID = @GCustomerID", new { GCustomerID }, SqlCon, SqlTran, DatabaseName);
            DbHelper.Execute("DELETE FROM tblCustomer WHERE GCustomerID = @GCustomerID", new { GCustomerID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns exactly what SubDetailGroupDAL.MaxSubDetailCode gives for the detail group. No
        /// tblCustomer query is made here.
        /// </summary>
        public static string MaxCustomerNo(DetailGroupModel DetailGroupM, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SubDetailGroupDAL.MaxSubDetailCode(DetailGroupM, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns true when some other customer, one whose GCustomerID differs from GCustID,
        /// already uses CustNo. The customer being edited never counts against itself. For a
        /// customer not yet saved, any ID absent from the table lets every row count.
        /// </summary>
        public static bool TekrarCustomerCode(Guid GCustID, string CustNo, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCustomer WHERE CustNo = @CustNo AND GCustomerID <> @GCustID", new { GCustID, CustNo }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        /// <summary>
        /// Filters only on CustTypeCode and orders the rows by CustNo.
        /// </summary>
        public static List<TblCustomerModel> SelectAllByCustTypeCode(Guid GuCode, byte CustTypeCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TblCustomerModel>("SELECT * FROM tblCustomer WHERE CustTypeCode = @CustTypeCode ORDER BY CustNo", new { CustTypeCode }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns customers whose detail account belongs to detail group GDetailID, found by
        /// joining tblSubDetailGroup on GSubDetailID. Each row also carries CreatedBy and
        /// LastUpdatedBy again as CreatedBy_1 and LastUpdatedBy_1, plus s.GDetailID.
        /// </summary>
        public static List<TblCustomerModel> SelectAllWithSubDetail(Guid GDetailID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<TblCustomerModel>("SELECT c.*, c.CreatedBy AS CreatedBy_1, c.LastUpdatedBy AS LastUpdatedBy_1, s.GDetailID FROM tblCustomer c " +
                "JOIN tblSubDetailGroup s ON s.GSubDetailID = c.GSubDetailID WHERE s.GDetailID = @GDetailID ORDER BY c.CustNo", new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Returns true when no row of TableName has FieldName equal to Value. The table and field
        /// names go into the SQL text as given, while Value is sent as a parameter.
        /// </summary>
        public static bool recordCanDelete(string TableName, string FieldName, string Value, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM " + TableName + " WHERE " + FieldName + " = @Value", new { Value }, SqlCon, SqlTran, DatabaseName)) == 0;
        }

        // Status "3" and code 0 take every person.
        public static List<TblCustomerModel> SelectAll(Guid GuCode, string Status, int CustTypeCode, int CustomerTaxType, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Each condition is switched off on its own. For example, Status "1", CustTypeCode 0
            // and CustomerTaxType 2 return rows with Status '1' and tax type 2, of any customer
            // type.
            return DbHelper.Select<TblCustomerModel>("SELECT * FROM tblCustomer WHERE (@Status = '3' OR Status = @Status) AND (@CustTypeCode = 0 OR CustTypeCode = @CustTypeCode) " +
                "AND (@CustomerTaxType = 0 OR CustomerTaxType = @CustomerTaxType) ORDER BY CustNo", new { Status, CustTypeCode, CustomerTaxType }, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertToOtherDB(List<TblCustomerModel> LstCustomer, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // One GCustomerID list serves both copies, so the person links that go across are
            // those of exactly the customers passed in.
            string Where = "GCustomerID IN (" + DbHelper.InList(LstCustomer.Select(m => m.GCustomerID)) + ")";
            DbHelper.CopyToOtherDB("tblCustomer", "GCustomerID", Where, DestinationSqlConnectionString, DatabaseName);
            // Runs after the customers are copied. It keys rows on GCustomerToPersonID but selects
            // them with the same GCustomerID condition.
            DbHelper.CopyToOtherDB("tblCustomerToPerson", "GCustomerToPersonID", Where, DestinationSqlConnectionString, DatabaseName);
        }
    }
}
