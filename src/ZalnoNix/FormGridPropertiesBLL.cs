/*
 * Business-layer wrapper for grid-column property rows, each tied to a control by
 * FormControlsPropertiesID and holding a column name, its caption text and a language id. Insert,
 * Update and Delete each wrap one DAL call in a TransactionScope. Select, SelectAll and
 * SelectByFormControlsPropertiesID call the DAL directly. FormsPropertiesBLL.Insert_Update syncs
 * grid columns through the DAL itself rather than through this class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
namespace ZalnoNix
{
    [DataObject]
    public class FormGridPropertiesBLL
    {
        public FormGridPropertiesBLL() { }

        public int Insert(FormGridPropertiesModel formgridpropertiesModel, string DatabaseName = "")
        {
            int id = 0;
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // The generated id comes back from the DAL; if the call throws, Complete is
                    // skipped, the scope rolls back, and the exception propagates without
                    // returning.
                    id = FormGridPropertiesDAL.Insert(formgridpropertiesModel.FormControlsPropertiesID, formgridpropertiesModel.ColumnName, formgridpropertiesModel.ColumnText, formgridpropertiesModel.LanguageID, null, null, DatabaseName);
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
        /// A null model yields null; otherwise only FormGridPropertiesID is used as the key.
        /// </summary>
        public FormGridPropertiesModel Select(FormGridPropertiesModel formgridpropertiesModel, string DatabaseName = "")
        {
            if (formgridpropertiesModel != null)
                return FormGridPropertiesDAL.Select(formgridpropertiesModel.FormGridPropertiesID, null, null, DatabaseName);
            else
                return null;
        }

        public List<FormGridPropertiesModel> SelectAll(string DatabaseName = "")
        {
            return FormGridPropertiesDAL.SelectAll(null, null, DatabaseName);
        }

        public void Update(FormGridPropertiesModel formgridpropertiesModel, string DatabaseName = "")
        {
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    // Update also rewrites FormControlsPropertiesID, so a column can be moved to
                    // another control by changing that field.
                    FormGridPropertiesDAL.Update(formgridpropertiesModel.FormGridPropertiesID, formgridpropertiesModel.FormControlsPropertiesID, formgridpropertiesModel.ColumnName, formgridpropertiesModel.ColumnText, formgridpropertiesModel.LanguageID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true for every input, so Delete always reaches the DAL call.
        /// </summary>
        bool CanDelete(FormGridPropertiesModel formgridpropertiesModel, string DatabaseName = "")
        {
            return true;
        }

        public void Delete(FormGridPropertiesModel formgridpropertiesModel, string DatabaseName = "")
        {
            if (!CanDelete(formgridpropertiesModel, DatabaseName))
                return;

            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    FormGridPropertiesDAL.Delete(formgridpropertiesModel.FormGridPropertiesID, null, null, DatabaseName);
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the columns of one control; Insert_Update in FormsPropertiesBLL performs the
        /// equivalent lookup inside its own transaction.
        /// </summary>
        public List<FormGridPropertiesModel> SelectByFormControlsPropertiesID(int FormControlsPropertiesID, string DatabaseName = "")
        {
            return FormGridPropertiesDAL.SelectByFormControlsPropertiesID(FormControlsPropertiesID, null, null, DatabaseName);
        }
    }
}
