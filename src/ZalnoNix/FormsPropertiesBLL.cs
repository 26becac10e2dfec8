/*
 * Business-layer service for form property records and their nested control and grid-column
 * settings. Simple CRUD runs through TransactionScope, and Delete is guarded by CanDelete, which
 * asks FormControlsPropertiesBLL whether the form still has controls. Insert_Update saves a whole
 * form tree in one explicit SqlTransaction: it upserts the form and deletes stored controls
 * missing from the new list. It then upserts the rest with the form's id and repeats the same
 * delete-then-upsert sync for each control's grid columns. The remaining methods read or save
 * grid-ex template settings through FormGridPropertiesDAL.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using System.Data.SqlClient;
using JalnovoAccData;
using JalnovoAccModel;

namespace ZalnoNix
{
    [DataObject]
    public class FormsPropertiesBLL
    {

        public FormsPropertiesBLL() { }

        /// <summary>
        /// Returns the id the DAL reports for the new form row; if the DAL throws, the scope rolls
        /// back before Complete and no id is returned.
        /// </summary>
        public int Insert(FormsPropertiesModel formspropertiesModel, string DatabaseName = "")
        {
            int id = 0;
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    id = FormsPropertiesDAL.Insert(formspropertiesModel.FormName, formspropertiesModel.Text, formspropertiesModel.Width, formspropertiesModel.Height, formspropertiesModel.LanguageID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
            return id;
        }

        /// <summary>
        /// A null model yields null; otherwise only FormsPropertiesID is used as the key.
        /// </summary>
        public FormsPropertiesModel Select(FormsPropertiesModel formspropertiesModel, string DatabaseName = "")
        {
            if (formspropertiesModel != null)
                return FormsPropertiesDAL.Select(formspropertiesModel.FormsPropertiesID, null, null, DatabaseName);
            else
                return null;
        }

        public List<FormsPropertiesModel> SelectAll(string DatabaseName = "")
        {
            return FormsPropertiesDAL.SelectAll(null, null, DatabaseName);
        }

        public void Update(FormsPropertiesModel formspropertiesModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    FormsPropertiesDAL.Update(formspropertiesModel.FormsPropertiesID, formspropertiesModel.FormName, formspropertiesModel.Text, formspropertiesModel.Width, formspropertiesModel.Height, formspropertiesModel.LanguageID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletion is refused when SelectByFormsPropertiesIDTop reports exactly 1 from its scalar
        /// query for this form id; any other result permits it.
        /// </summary>
        bool CanDelete(FormsPropertiesModel formspropertiesModel, string DatabaseName = "")
        {
            FormControlsPropertiesBLL formControlsPropertiesBll = new FormControlsPropertiesBLL();
            if (formControlsPropertiesBll.SelectByFormsPropertiesIDTop(formspropertiesModel, DatabaseName))
                return false;
            else
                return true;
        }

        /// <summary>
        /// A refused delete returns silently, so a caller cannot tell it apart from a successful
        /// one without re-reading the row.
        /// </summary>
        public void Delete(FormsPropertiesModel formspropertiesModel, string DatabaseName = "")
        {
            if (!CanDelete(formspropertiesModel, DatabaseName))
                return;
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    FormsPropertiesDAL.Delete(formspropertiesModel.FormsPropertiesID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        public FormsPropertiesModel SelectByName(string name, string DatabaseName = "")
        {
            return FormsPropertiesDAL.SelectByName(name, null, null, DatabaseName);
        }

        public FormsPropertiesModel SelectByName_LanguageID(string name, int languageID, string DatabaseName = "")
        {
            return FormsPropertiesDAL.SelectByName_LanguageID(name, languageID, null, null, DatabaseName);
        }

        /// <summary>
        /// Synchronises the stored form tree with FormPropertiesM: database rows whose name no
        /// longer appears in the model are deleted, and every row in the model is inserted or
        /// updated. For example, stored controls A, B, C against model controls A, C, D delete B,
        /// then upsert A, C and D.
        /// </summary>
        public void Insert_Update(FormsPropertiesModel FormPropertiesM, string DatabaseName = "")
        {
            // Every DAL call in the method shares this connection and transaction, so the form,
            // control and grid writes commit together or not at all; getting the connection and
            // beginning the transaction happen outside the try.
            SqlConnection conn = DorsanexConnectionManager.GetConnection(DatabaseName);
            SqlTransaction trans = conn.BeginTransaction();

            try
            {
                int formsPropertiesID = 0;
                // The returned id is used both to load the existing controls and as the parent id
                // stamped on each model control.
                formsPropertiesID = FormsPropertiesDAL.Insert_Update(FormPropertiesM, conn, trans, DatabaseName);

                List<FormControlsPropertiesModel> LstOldFormControlProperties = new List<FormControlsPropertiesModel>();
                List<FormControlsPropertiesModel> LstDeleteFormControlProperties = new List<FormControlsPropertiesModel>();
                LstOldFormControlProperties = FormControlsPropertiesDAL.SelectByFormsPropertiesID(formsPropertiesID, conn, trans, DatabaseName);

                //Control
                foreach (FormControlsPropertiesModel oldFCP in LstOldFormControlProperties)
                {
                    bool found = false;
                    // Matching is by ControlName with case-sensitive string equality, so a rename
                    // deletes the old row and inserts a new one; the nested scan costs old count
                    // times new count comparisons.
                    foreach (FormControlsPropertiesModel nowFCP in FormPropertiesM.lstFormControlsProperties)
                    {
                        if (oldFCP.ControlName == nowFCP.ControlName)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        LstDeleteFormControlProperties.Add(oldFCP);
                }

                // Deletions run before any upsert, so a removed control's row is gone before new
                // rows are written.
                foreach (FormControlsPropertiesModel deleteFCP in LstDeleteFormControlProperties)
                    FormControlsPropertiesDAL.Delete(deleteFCP.FormControlsPropertiesID, conn, trans, DatabaseName);

                foreach (FormControlsPropertiesModel formControlsProp in FormPropertiesM.lstFormControlsProperties)
                {
                    formControlsProp.FormsPropertiesID = formsPropertiesID;
                    // The id returned by the upsert is written back into the model object, giving
                    // the grid columns below their parent id and leaving the saved id visible to
                    // the caller.
                    formControlsProp.FormControlsPropertiesID = FormControlsPropertiesDAL.Insert_Update(formControlsProp, conn, trans, DatabaseName);

                    //Grid
                    List<FormGridPropertiesModel> LstOldFormGridProperties = new List<FormGridPropertiesModel>();
                    List<FormGridPropertiesModel> LstDeleteFormGridProperties = new List<FormGridPropertiesModel>();

                    // Existing columns are read inside the same transaction, so they reflect the
                    // control row just upserted.
                    LstOldFormGridProperties = FormGridPropertiesDAL.SelectByFormControlsPropertiesID(formControlsProp.FormControlsPropertiesID, conn, trans, DatabaseName);

                    if (formControlsProp.FormControlsPropertiesID == 85)
                        formsPropertiesID = 9;

                    foreach (FormGridPropertiesModel oldFGP in LstOldFormGridProperties)
                    {
                        bool found = false;
                        // Columns are matched by ColumnName the same way controls are matched by
                        // name; unmatched stored columns are deleted before the model's columns
                        // are upserted.
                        foreach (FormGridPropertiesModel nowFGP in formControlsProp.lstFormGridProperties)
                        {
                            if (oldFGP.ColumnName == nowFGP.ColumnName)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                            LstDeleteFormGridProperties.Add(oldFGP);

                    }

                    foreach (FormGridPropertiesModel deleteFGP in LstDeleteFormGridProperties)
                        FormGridPropertiesDAL.Delete(deleteFGP.FormGridPropertiesID, conn, trans, DatabaseName);

                    foreach (FormGridPropertiesModel formGridProp in formControlsProp.lstFormGridProperties)
                    {
                        formGridProp.FormControlsPropertiesID = formControlsProp.FormControlsPropertiesID;
                        FormGridPropertiesDAL.Insert_Update(formGridProp, conn, trans, DatabaseName);
                    }
                }

                // Clearing trans after Commit hands CloseConnection a null transaction.
                trans.Commit();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
            }

            catch
            {
                // Rollback undoes every form, control and grid change made so far, and the
                // exception is then rethrown.
                trans.Rollback();
                trans = null;
                DorsanexConnectionManager.CloseConnection(conn, trans);
                throw;
            }
        }

        /// <summary>
        /// Saves each grid-ex setting under the given uCode inside one TransactionScope; a failure
        /// on any item skips Complete, so the ambient transaction is rolled back.
        /// </summary>
        public void Insert_UpdateGridEx(List<FormGridExPropertiesModel> lst, System.Guid uCode, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    foreach (FormGridExPropertiesModel item in lst)
                    {
                        FormGridPropertiesDAL.Insert_UpdateGridEx(item, uCode, null, null, DatabaseName);
                    }

                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        public List<FormsPropertiesModel> SelectAllByLanguageID(int LanguageID, string DatabaseName = "")
        {
            return FormsPropertiesDAL.SelectAllByLanguageID(LanguageID, null, null, DatabaseName);
        }

        /// <summary>
        /// Looks up the default template for a namespace, form name and user code.
        /// </summary>
        public FormPropertyTemplatesModel SelectDefualtTemplate(string nameSpace, string formName, System.Guid uCode, string DatabaseName = "")
        {
            return FormGridPropertiesDAL.SelectDefualtTemplate(nameSpace, formName, uCode, null, null, DatabaseName);
        }

        /// <summary>
        /// Two overloads: this one reads grid-ex settings by template id, the next by namespace,
        /// form name and GuCode.
        /// </summary>
        public List<FormGridExPropertiesModel> SelectGridExProperties(System.Guid gTmplID, string DatabaseName = "")
        {
            return FormGridPropertiesDAL.SelectGridExProperties(gTmplID, null, null, DatabaseName);
        }

        public List<FormGridExPropertiesModel> SelectGridExProperties(string nameSpaceName, string formName, System.Guid GuCode, string DatabaseName = "")
        {
            return FormGridPropertiesDAL.SelectGridExProperties(nameSpaceName, formName, GuCode, null, null, DatabaseName);
        }

    }
}
