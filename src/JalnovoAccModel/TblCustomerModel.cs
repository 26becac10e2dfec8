/*
 * Flat record of one customer as auto-properties with no logic: identity in Guid and int form,
 * contact fields, account links by GSubDetailID and GDetailID, credit amounts, contact-preference
 * flags, audit stamps and Guid links to province, city, route and other lookups.
 */
using System;

namespace JalnovoAccModel
{
    public class TblCustomerModel
    {
        public Guid GCustomerID { get; set; }
        public int CustomerID { get; set; }
        public string CustNo { get; set; }
        public string PreName { get; set; }
        public string CustName { get; set; }
        /// <summary>
        /// PreName, CustName and CustomerName are independent strings; CustomerName is not built
        /// from the other two here.
        /// </summary>
        public string CustomerName { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Mobile { get; set; }
        public string Mobile2 { get; set; }
        public string Mobile3 { get; set; }
        public string Mobile4 { get; set; }
        public string FaxNo { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GDetailID { get; set; }
        public string Status { get; set; }
        public bool SaleStatus { get; set; }
        public string EshterakNo { get; set; }
        /// <summary>
        /// Credit, Debit and CreditChkd are independent decimals; nothing here derives one from
        /// another or a balance from them.
        /// </summary>
        public decimal Credit { get; set; }
        public decimal Debit { get; set; }
        public string CompanyName { get; set; }
        public string EconomNo { get; set; }
        public string RegistNo { get; set; }
        public string PostCode { get; set; }
        public Guid GProvinceID { get; set; }
        public Guid GCityID { get; set; }
        public string Email { get; set; }
        public string WebSite { get; set; }
        public string CustDesc { get; set; }
        public string CityTelCode { get; set; }
        public decimal CreditChkd { get; set; }
        public string Semat { get; set; }
        public int UserCount { get; set; }
        /// <summary>
        /// CallStatus, Ranking, CustTypeCode, CustomerTypeCode and CustomerTaxType are bytes, so
        /// each holds 0 to 255 and a wider code needs a cast.
        /// </summary>
        public byte CallStatus { get; set; }
        public byte Ranking { get; set; }
        public bool CallWithEmailSend { get; set; }
        public bool CallWithTel { get; set; }
        public bool CallWithFax { get; set; }
        public bool CallWithLetter { get; set; }
        public Guid GCrmIndustryID { get; set; }
        public byte CustTypeCode { get; set; }
        public Guid CreatedBy { get; set; }
        /// <summary>
        /// CreatedBy_1 and LastUpdatedBy_1 are separate Guids beside CreatedBy and LastUpdatedBy;
        /// setting one pair leaves the other unchanged.
        /// </summary>
        public Guid CreatedBy_1 { get; set; }
        /// <summary>
        /// CreatedDate and LastUpdatedDate are nullable DateTime and read null until set, while
        /// BirthDate is a string that is not parsed here.
        /// </summary>
        public DateTime? CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public Guid LastUpdatedBy_1 { get; set; }
        public DateTime? LastUpdatedDate { get; set; }
        public Guid GKnowModeID { get; set; }
        public Guid GCampainID { get; set; }
        public int uID { get; set; }
        public string NationalID { get; set; }
        public Guid GCompanyID { get; set; }
        public Guid GEshterakTypeID { get; set; }
        public Guid GRouteID { get; set; }
        public Guid GAreaGeoghrafiID { get; set; }
        public string BirthDate { get; set; }
        public int VisitPriod { get; set; }
        public string CardNo { get; set; }
        public byte CustomerTypeCode { get; set; }
        public byte CustomerTaxType { get; set; }
    }
}
