/*
 * Business-layer wrapper for form-control property rows: name, text, position, size, language,
 * control type and owning form. Insert, Update and Delete each run one DAL call inside a
 * TransactionScope that commits only when Complete is reached. Reads call the DAL directly with
 * null connection and transaction arguments. FormsPropertiesBLL uses SelectByFormsPropertiesIDTop
 * to decide whether a form may be deleted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
namespace ZalnoNix
{
	[DataObject]
	public class FormControlsPropertiesBLL
	{
		public FormControlsPropertiesBLL(){}
		
		public int Insert(FormControlsPropertiesModel formcontrolspropertiesModel, string DatabaseName = "")
		{
			int id = 0;
			try
			{
				using (TransactionScope scope = new TransactionScope())
				{
					id = FormControlsPropertiesDAL.Insert(formcontrolspropertiesModel.ControlName,formcontrolspropertiesModel.Text,formcontrolspropertiesModel.LocationLeft,formcontrolspropertiesModel.LocationTop,formcontrolspropertiesModel.LanguageID,formcontrolspropertiesModel.FormsPropertiesID,formcontrolspropertiesModel.Width,formcontrolspropertiesModel.Height,formcontrolspropertiesModel.ControlType, null, null, DatabaseName);
					// Complete must run before the scope is disposed; if the DAL throws, it is
					// skipped and disposal rolls the ambient transaction back.
					scope.Complete();
				}
			}
			catch
			{
				throw;
			}
			return id;
		}
		
		public FormControlsPropertiesModel Select(FormControlsPropertiesModel formcontrolspropertiesModel, string DatabaseName = "")
		{
			// A null model yields null rather than an exception; otherwise only
			// FormControlsPropertiesID is used as the key.
			if(formcontrolspropertiesModel != null)
				return FormControlsPropertiesDAL.Select(formcontrolspropertiesModel.FormControlsPropertiesID, null, null, DatabaseName);
			else
				return null;
		}
		
		public List<FormControlsPropertiesModel> SelectAll(string DatabaseName = "")
		{
			return FormControlsPropertiesDAL.SelectAll( null, null, DatabaseName);
		}
		
		public void Update(FormControlsPropertiesModel formcontrolspropertiesModel, string DatabaseName = "")
		{
			try
			{
				using (TransactionScope scope = new TransactionScope())
				{
					FormControlsPropertiesDAL.Update(formcontrolspropertiesModel.FormControlsPropertiesID,formcontrolspropertiesModel.ControlName,formcontrolspropertiesModel.Text,formcontrolspropertiesModel.LocationLeft,formcontrolspropertiesModel.LocationTop,formcontrolspropertiesModel.LanguageID,formcontrolspropertiesModel.FormsPropertiesID,formcontrolspropertiesModel.Width,formcontrolspropertiesModel.Height,formcontrolspropertiesModel.ControlType, null, null, DatabaseName);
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
		bool CanDelete(FormControlsPropertiesModel formcontrolspropertiesModel, string DatabaseName = "")
		{
			return true;
		}
		
		public void Delete(FormControlsPropertiesModel formcontrolspropertiesModel, string DatabaseName = "")
		{
			if (!CanDelete(formcontrolspropertiesModel, DatabaseName))
				return;
				
			try
			{
				using (TransactionScope scope = new TransactionScope())
				{
					FormControlsPropertiesDAL.Delete(formcontrolspropertiesModel.FormControlsPropertiesID, null, null, DatabaseName);
					scope.Complete();
				}
			}
			catch
			{
				throw;
			}
	    }
		
		/// <summary>
		/// Returns true only when the DAL's scalar result is non-null and parses to exactly 1; null
		/// or any other number gives false, and a non-numeric result makes int.Parse throw
		/// FormatException.
		/// </summary>
		internal bool SelectByFormsPropertiesIDTop(FormsPropertiesModel formspropertiesModel, string DatabaseName = "")
		{
			object count  = FormControlsPropertiesDAL.SelectByFormsPropertiesIDTop(formspropertiesModel.FormsPropertiesID, null, null, DatabaseName);
			if (count != null && int.Parse(count.ToString()) == 1)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Returns the control rows of one form, looked up by its integer id.
		/// </summary>
		public List<FormControlsPropertiesModel> SelectByFormsPropertiesID(int formsPropertiesID, string DatabaseName = "")
		{
			return FormControlsPropertiesDAL.SelectByFormsPropertiesID(formsPropertiesID, null, null, DatabaseName);
		}
	}
}
