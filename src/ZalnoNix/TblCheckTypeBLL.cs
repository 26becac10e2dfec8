using System;
using System.Data;
using System.Transactions;
using System.Data.SqlClient;
using System.Collections.Generic;
using JalnovoAccModel;
using JalnovoAccData;
using DORSANEX.CommonLibrary;
using System.ComponentModel;

namespace ZalnoNix
{
	/// <summary>
	/// TblCheckTypeBLL کلاس
	/// TblCheckType جدول
	/// </summary>

	[System.ComponentModel.DataObject()]
	public class TblCheckTypeBLL
	{
		/// <summary>
		/// اضافه کردن
		/// </summary>
		/// <param name="tblchecktypeModel">شیء ورودی</param>
		/// <returns>برگشت شناسه درج شده</returns>
		public Guid Insert(CheckTypeModel tblchecktypeModel, string DatabaseName = "")
		{
			// The value stays Guid.Empty only if Insert throws, and then the method never returns
			// it.
			Guid InsetedObjId = Guid.Empty;

			try
			{
				// Nothing is committed unless Complete runs before the scope is disposed. An
				// exception skips Complete, and the scope rolls back.
				using (TransactionScope myTransaction = new TransactionScope())
				{
					InsetedObjId = CheckTypeDAL.Insert(tblchecktypeModel.CheckName, tblchecktypeModel.CheckNo, tblchecktypeModel.Description, tblchecktypeModel.GCompanyID, null, null, DatabaseName);
					myTransaction.Complete();
				}
			}
			catch
			{
				throw;
			}
			return InsetedObjId;
		}

		/// <summary>
		/// پیدا کردن 
		/// </summary>
		/// <param name="tblchecktypeModel">شیء ورودی</param>
		/// <returns>برگشت شیء پیدا شده</returns>
		public CheckTypeModel Select(CheckTypeModel tblchecktypeModel, string DatabaseName = "")
		{
            // Only the CheckType key of the model is used for the lookup.
            if (tblchecktypeModel != null)
                return CheckTypeDAL.Select(tblchecktypeModel.CheckType, null, null, DatabaseName);
			else
				return null;
		}

		/// <summary>
		/// گرفتن همه 
		/// </summary>
		/// <returns>برگشت فهرست همه</returns>
		public List<CheckTypeModel> SelectAll(string DatabaseName = "")
		{

			return CheckTypeDAL.SelectAll(null, null, DatabaseName);
		}

		/// <summary>
		/// ویرایش کردن
		/// </summary>
		/// <param name="tblchecktypeModel">شیء ورودی</param>
		public void Update(CheckTypeModel tblchecktypeModel, string DatabaseName = "")
		{
			try
			{
				using (TransactionScope myTransaction = new TransactionScope())
				{
					CheckTypeDAL.Update(tblchecktypeModel.CheckType, tblchecktypeModel.CheckName, tblchecktypeModel.CheckNo, tblchecktypeModel.Description, null, null, DatabaseName);
					myTransaction.Complete();
				}
			}
			catch
			{
				throw;
			}

		}

		/// <summary>
		/// آیا شرایط حذف مقدورا هست را می سنجد
		/// </summary>
		/// <param name="tblchecktypeModel">شیء ورودی</param>
		/// <returns>برگشت صحیح, برای انجام حذف</returns>
		private bool CanDelete(CheckTypeModel tblchecktypeModel, string DatabaseName = "")
		{
			// This always returns true, so Delete always proceeds.
			return true;
		}

		/// <summary>
		/// حذف کردن 
		/// </summary>
		/// <param name="tblchecktypeModel">شیء ورودی</param>
		public void Delete(CheckTypeModel tblchecktypeModel, string DatabaseName = "")
		{

		    // CanDelete is called without DatabaseName, so it gets the default.
		    if (CanDelete(tblchecktypeModel)==false)
		        return;
			try
			{
				using (TransactionScope myTransaction = new TransactionScope())
				{
					CheckTypeDAL.Delete(tblchecktypeModel.CheckType, null, null, DatabaseName);
					myTransaction.Complete();
				}
			}
			catch
			{
				throw;
			}
		}

	}
}
