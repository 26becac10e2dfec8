/*
 * A thin pass-through layer for account codes. Each public method forwards its arguments and the
 * optional DatabaseName to the matching static AccountCodeData call, and returns that call's
 * result unchanged. No state is kept between calls, so the methods can run in any order. The class
 * adds only two things: a null check in Select and a CanDelete gate in Delete.
 */
using JalnovoAccData;
using JalnovoAccModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using DORSANEX.CommonLibrary;

namespace ZalnoNix
{
    /// <summary>
    /// Business operations for Account objects.
    /// </summary>
    [DataObject]
    public class AccountCode
    {
        public AccountCode()
        {
        }

        #region CRUD Operations

        /// <summary>
        /// Unpacks the model field by field, and the returned Guid comes straight from
        /// AccountCodeData.Insert. A null tc throws NullReferenceException before the data layer is
        /// reached.
        /// </summary>
        public Guid Insert(AccountCodeModel tc, string DatabaseName = "")
        {
            return AccountCodeData.Insert(tc.AccCode, tc.AccName, tc.Credit, tc.TempKind, tc.CredKind, tc.AccKind,
                tc.GParentID, tc.AccLevel, tc.Status, tc.GCompanyID, tc.TaraznameId, tc.UseBabat, tc.UseMaliat, DatabaseName: DatabaseName);
        }

        public AccountCodeModel Select(AccountCodeModel tblcodingModel, string DatabaseName = "")
        {
            // A null model returns null without touching the database. Otherwise only GAccID is
            // used as the lookup key.
            if (tblcodingModel != null)
                return AccountCodeData.Select(tblcodingModel.GAccID, DatabaseName: DatabaseName);

            return null;
        }

        public List<AccountCodeView> SelectAll(string DatabaseName = "")
        {
            return AccountCodeData.SelectAll(DatabaseName: DatabaseName);
        }

        public void Update(AccountCodeModel tc, string DatabaseName = "")
        {

            // Passes GAccID as the row key, plus the same fields as Insert except GCompanyID.
            AccountCodeData.Update(tc.GAccID, tc.AccCode, tc.AccName, tc.Credit, tc.TempKind, tc.CredKind, tc.AccKind,
                tc.GParentID, tc.AccLevel, tc.Status, tc.TaraznameId, tc.UseBabat, tc.UseMaliat, DatabaseName: DatabaseName);
        }


        #endregion

        /// <summary>
        /// Returns true for every input, so Delete always reaches AccountCodeData.Delete.
        /// </summary>
        private bool CanDelete(AccountCodeModel tblcodingModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(AccountCodeModel tblcodingModel, string DatabaseName = "")
        {
            if (!CanDelete(tblcodingModel, DatabaseName: DatabaseName)) return;

            AccountCodeData.Delete(tblcodingModel.GAccID, DatabaseName: DatabaseName);
        }

        public JalnovoAccModel.AccountCodeView SelectByCode(string AccCode, string DatabaseName = "")
        {
            return AccountCodeData.SelectByCode(AccCode, DatabaseName: DatabaseName);
        }

        public void UpdateAccCodeByParent(AccountCodeView item, string DatabaseName = "")
        {
            AccountCodeData.UpdateAccCodeByParent(item, DatabaseName: DatabaseName);
        }

        public void InsertUpdate(List<AccountCodeView> LstAccountCodeM, string DatabaseName = "")
        {
            AccountCodeData.InsertUpdate(LstAccountCodeM, DatabaseName: DatabaseName);
        }

        public void DeleteNonOffline(string DatabaseName = "")
        {
            AccountCodeData.DeleteNotOffline(DatabaseName: DatabaseName);
        }
    }
}
