/*
 * Maintains customer rows together with the sub-detail entry each customer is linked to through
 * GSubDetailID. Insert, Update and InsertUpdate first create or update that sub-detail row and
 * copy its id onto the customer. They then write the customer row and call
 * SubDetailUserDAL.InsertByGDetailID, all on one connection and transaction from
 * DorsanexConnectionManager. Delete first asks CanDelete whether invoice or stock tables still
 * refer to the customer, and only then removes the sub-detail and customer rows together. Most
 * failures roll back and rethrow. InsertUpdate and a blocked Delete instead report through
 * ErrorMessage.
 */
#region Using Derective
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

using JalnovoAccData;
using JalnovoAccModel;
using UserAccessDAL;
#endregion


namespace ZalnoNix
{
    [DataObject]
    public class TblCustomerBLL
    {
        #region Feilds
        /// <summary>
        /// Holds the last message set by Delete or InsertUpdate. Nothing in this class clears it,
        /// so read it right after the call that may set it.
        /// </summary>
        public string ErrorMessage = "";
        #endregion

        #region Private Methods
        #endregion

        #region Public Methods


        /// <summary>
        /// Returns the same Customer object it was given, now carrying the CustNo in use, the
        /// sub-detail id and the new GCustomerID. A null CustNo throws at Trim inside the try,
        /// which rolls back and rethrows.
        /// </summary>
        public TblCustomerModel Insert(TblCustomerModel Customer, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {

            var cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var sqlTrn = cn.BeginTransaction();

            try
            {
                long intValue = 0;
                // TryParse leaves intValue at 0 when parsing fails. So "", "abc", "0" and "000"
                // all lead to a generated number, while "0012" parses to 12 and is kept as "0012",
                // and "-5" is kept.
                long.TryParse(Customer.CustNo.Trim(), out intValue);

                if (intValue == 0)//هر موقع که کد خالی باشد
                { 
                    // MaxCustomerNo reads the next number inside the same transaction, for the
                    // detail group loaded by GDetailID.
                    Customer.CustNo = TblCustomerDAL.MaxCustomerNo(DetailGroupData.Select(GDetailID),cn,sqlTrn, DatabaseName); 
                }

                // The sub-detail name joins PreName and CustName with one space; an empty PreName
                // gives a name starting with a space. The returned id is stored on Customer before
                // the customer insert, which needs it.
                Customer.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, Customer.GSubDetailID, Customer.CustNo,
                                                            Customer.PreName + " " + Customer.CustName, "تعریف مشتری", Customer.GCompanyID, Customer.Status, cn, sqlTrn, DatabaseName);
                
                SubDetailUserDAL.InsertByGDetailID(Customer.GSubDetailID, GDetailID, cn, sqlTrn, DatabaseName);
                // The id the DAL returns is written back onto Customer, so the caller sees it in
                // the returned object.
                Customer.GCustomerID = TblCustomerDAL.Insert
                    (Customer.CustNo, Customer.PreName, Customer.CustName,
                    Customer.CustomerName, Customer.Address, Customer.Phone, Customer.Phone2,
                    Customer.Phone3, Customer.Mobile, Customer.Mobile2, Customer.Mobile3,
                    Customer.Mobile4, Customer.FaxNo, Customer.GSubDetailID, Customer.Status,
                    Customer.SaleStatus, Customer.EshterakNo, Customer.Credit, Customer.Debit,
                    Customer.CompanyName, Customer.EconomNo, Customer.RegistNo, Customer.PostCode,
                    Customer.GProvinceID, Customer.GCityID, Customer.Email, Customer.WebSite,
                    Customer.CustDesc, Customer.CityTelCode, Customer.CreditChkd, Customer.Semat,
                    Customer.UserCount, Customer.CallStatus, Customer.Ranking,
                    Customer.CallWithEmailSend, Customer.CallWithTel, Customer.CallWithFax,
                    Customer.CallWithLetter, Customer.GCrmIndustryID, Customer.CustTypeCode,
                    Customer.CreatedBy_1, Customer.CreatedDate, Customer.LastUpdatedBy_1,
                    Customer.LastUpdatedDate, Customer.GKnowModeID, Customer.GCampainID, Customer.uID,
                    Customer.NationalID, Customer.GCompanyID,
                    Customer.GEshterakTypeID, Customer.GRouteID, Customer.GAreaGeoghrafiID,
                    Customer.BirthDate, Customer.VisitPriod, Customer.CardNo, Customer.CustomerTypeCode, Customer.CustomerTaxType, cn, sqlTrn, DatabaseName);
                
                sqlTrn.Commit();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
            }
            catch (Exception ex)
            {
                sqlTrn.Rollback();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                throw (ex);
            }
            return Customer;
        }

        /// <summary>
        /// Follows the same steps as Insert, but updates the existing row identified by
        /// GCustomerID. CustNo is regenerated under the same rule, so a customer whose code is
        /// blank or non-numeric receives a new number on update.
        /// </summary>
        public TblCustomerModel Update(TblCustomerModel Customer, Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            var cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var sqlTrn = cn.BeginTransaction();

            try
            {
                long intValue = 0;
                long.TryParse(Customer.CustNo.Trim(), out intValue);
                       
                if (intValue == 0)//هر موقع که کد خالی باشد
                {
                    Customer.CustNo = TblCustomerDAL.MaxCustomerNo(DetailGroupData.Select(GDetailID), cn, sqlTrn, DatabaseName); 
                }
               
                // UpdateOrInsert may return a different GSubDetailID than the one passed in, and
                // the customer row below is saved with the returned value.
                Customer.GSubDetailID = SubDetailGroupDAL.UpdateOrInsert(GDetailID, Customer.GSubDetailID, Customer.CustNo,
                                                            Customer.PreName + " " + Customer.CustName, "تعریف مشتری", Customer.GCompanyID, Customer.Status, cn, sqlTrn, DatabaseName);
                SubDetailUserDAL.InsertByGDetailID(Customer.GSubDetailID, GDetailID, cn, sqlTrn, DatabaseName);
                TblCustomerDAL.Update
                 (Customer.GCustomerID, Customer.CustNo, Customer.PreName, Customer.CustName,
                  Customer.CustomerName, Customer.Address, Customer.Phone, Customer.Phone2, Customer.Phone3,
                  Customer.Mobile, Customer.Mobile2, Customer.Mobile3, Customer.Mobile4,
                  Customer.FaxNo, Customer.GSubDetailID, Customer.Status, Customer.SaleStatus,
                  Customer.EshterakNo, Customer.Credit, Customer.Debit, Customer.CompanyName,
                  Customer.EconomNo, Customer.RegistNo, Customer.PostCode, Customer.GProvinceID,
                  Customer.GCityID, Customer.Email, Customer.WebSite, Customer.CustDesc,
                  Customer.CityTelCode, Customer.CreditChkd, Customer.Semat, Customer.UserCount,
                  Customer.CallStatus, Customer.Ranking, Customer.CallWithEmailSend,
                  Customer.CallWithTel, Customer.CallWithFax, Customer.CallWithLetter,
                  Customer.GCrmIndustryID, Customer.CustTypeCode, Customer.CreatedBy_1,
                  Customer.CreatedDate, Customer.LastUpdatedBy_1, Customer.LastUpdatedDate,
                  Customer.GKnowModeID, Customer.GCampainID, Customer.uID, Customer.NationalID,
                  Customer.GEshterakTypeID, Customer.GRouteID, Customer.GAreaGeoghrafiID,
                  Customer.BirthDate,  Customer.VisitPriod, Customer.CardNo, Customer.CustomerTypeCode, Customer.CustomerTaxType, cn, sqlTrn, DatabaseName);
                sqlTrn.Commit();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
            }
            catch
            {
                sqlTrn.Rollback();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                throw;
            }
            return Customer;
        }

        /// <summary>
        /// Checks five tables through TblCustomerDAL.recordCanDelete. These checks run on their
        /// own, before Delete opens its transaction.
        /// </summary>
        private bool CanDelete(TblCustomerModel Customer, string DatabaseName = "")
        {
            // && stops at the first table that blocks deletion. The three factor tables are
            // matched on GCustomerID, tblReceiptStock's GCustID on GSubDetailID, and BuyFacture's
            // VendorID on CustomerID.
            return (TblCustomerDAL.recordCanDelete("PreFactorMaster", "GCustomerID", Customer.GCustomerID.ToString(),DatabaseName: DatabaseName) &&
            TblCustomerDAL.recordCanDelete("SaleReturnFactorMaster", "GCustomerID", Customer.GCustomerID.ToString(), DatabaseName: DatabaseName) &&
            TblCustomerDAL.recordCanDelete("SaleFactorMaster", "GCustomerID", Customer.GCustomerID.ToString(), DatabaseName: DatabaseName) &&
            TblCustomerDAL.recordCanDelete("tblReceiptStock", "GCustID", Customer.GSubDetailID.ToString(), DatabaseName: DatabaseName)&&
            TblCustomerDAL.recordCanDelete("BuyFacture", "VendorID", Customer.CustomerID.ToString(), DatabaseName: DatabaseName));
        }

        public void Delete(TblCustomerModel Customer, Guid GuCode, string DatabaseName = "")
        {
            // A blocked delete does not throw; it only sets ErrorMessage and returns, so callers
            // must check that field to notice it.
            if (!CanDelete(Customer, DatabaseName))
            {
                ErrorMessage = "امکان حذف مشتری وجود ندارد؛ در فاکتور، پیش فاکتور یا رسید انبار به کار رفته است.";
                return;
            }
            var cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var sqlTrn = cn.BeginTransaction();
            try
            {
                // The sub-detail row and the customer row are removed in one transaction, so
                // either both disappear or, after Rollback and rethrow, neither does.
                SubDetailGroupDAL.Delete(Customer.GSubDetailID, cn, sqlTrn, DatabaseName);
                TblCustomerDAL.Delete(Customer.GCustomerID, GuCode, cn, sqlTrn, DatabaseName);
                sqlTrn.Commit();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
            }
            catch
            {
                sqlTrn.Rollback();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                throw;
            }
        }
        
        public bool TekrarCustomerCode(Guid GCustID, string CustNo, string DatabaseName = "")
        {
            return TblCustomerDAL.TekrarCustomerCode(GCustID, CustNo, DatabaseName:DatabaseName);
        }

        /// <summary>
        /// This method takes no DatabaseName, so none is passed on to the DAL.
        /// </summary>
        public List<TblCustomerModel> SelectAllByCustTypeCode(Guid GuCode, byte CustTypeCode)
        {
            return TblCustomerDAL.SelectAllByCustTypeCode(GuCode, CustTypeCode);
        }

        public List<TblCustomerModel> SelectAllWithSubDetail(Guid GDetailID, Guid GuCode, string DatabaseName = "")
        {
            return TblCustomerDAL.SelectAllWithSubDetail(GDetailID, GuCode, DatabaseName: DatabaseName);
        }

        /// <summary>
        /// Returns true only after a successful commit. On failure it rolls back, stores ex.Message
        /// in ErrorMessage and returns false without rethrowing.
        /// </summary>
        public bool InsertUpdate(TblCustomerModel Customer, string DatabaseName = "")
        {
            bool result = false;
            var cn = DorsanexConnectionManager.GetConnection(DatabaseName);
            var sqlTrn = cn.BeginTransaction();
            try
            {
                // اضافه کردن مشتری در تفصیلی
                var SubDetailObject = new SubDetailGroupModel();

                SubDetailObject.CostKindID = 1; // مشتری
                SubDetailObject.CreatedBy = Customer.CreatedBy;
                SubDetailObject.CreatedDate = Customer.CreatedDate;
                SubDetailObject.Description = Customer.CustDesc;
                SubDetailObject.GDetailID = Customer.GDetailID;
                SubDetailObject.GSubDetailID = Customer.GSubDetailID;
                SubDetailObject.LastUpdatedBy = Customer.LastUpdatedBy;
                SubDetailObject.LastUpdatedDate = Customer.LastUpdatedDate;
                // Status is always set to the string "1" here, whatever Customer.Status holds.
                SubDetailObject.Status = "1";
                SubDetailObject.SubDetailCode = Customer.CustNo;
                // The sub-detail name is CustName alone, unlike Insert and Update, which prefix
                // PreName.
                SubDetailObject.SubDetailName = Customer.CustName;

                SubDetailGroupDAL.InsertUpdate(SubDetailObject, cn, sqlTrn, DatabaseName);
                // The id is read back from SubDetailObject after the DAL call, so a value the DAL
                // assigns there reaches the customer row below.
                Customer.GSubDetailID = SubDetailObject.GSubDetailID;
                TblCustomerDAL.Insert_Update(Customer, cn, sqlTrn, DatabaseName);
                // The link uses SubDetailObject.GDetailID, which was copied from
                // Customer.GDetailID above.
                SubDetailUserDAL.InsertByGDetailID(Customer.GSubDetailID, SubDetailObject.GDetailID,cn, sqlTrn, DatabaseName);
                sqlTrn.Commit();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                result = true;
            }
            catch (Exception ex)
            {
                sqlTrn.Rollback();
                sqlTrn = null;
                DorsanexConnectionManager.CloseConnection(cn, sqlTrn);
                ErrorMessage = ex.Message;
            }
            return result;
        }

        #endregion
    }
}
