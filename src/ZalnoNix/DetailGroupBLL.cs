/*
 * Business-layer pass-through for detail-group records: each method unpacks a DetailGroupModel, or
 * takes plain keys, and calls the matching static DetailGroupData method. Each call passes null
 * for the two connection and transaction arguments, plus the optional database name. The catch
 * blocks rethrow with the original stack trace, so data-layer errors reach the caller unchanged.
 */
using DORSANEX.CommonLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using JalnovoAccData;
using JalnovoAccModel;
namespace ZalnoNix
{
	[DataObject]
	public class DetailGroupBLL
	{
		/// <summary>
		/// Returns the Guid produced by DetailGroupData.Insert; GCompanyID is sent here but Update
		/// does not send it.
		/// </summary>
		public Guid Insert(DetailGroupModel DetailGroup,Guid GuCode, string DatabaseName = "")
		{
			Guid id = new Guid();
			try
			{
				id = DetailGroupData.Insert (DetailGroup.DetailName,DetailGroup.MinSubDetailCode,DetailGroup.MaxSubDetailCode,DetailGroup.Description,DetailGroup.GroupTypeCode,DetailGroup.GCompanyID, null, null,DatabaseName);
			}
			catch
			{
				throw;
			}
			return id;
			
		}
	    
		public void Update(DetailGroupModel DetailGroup, string DatabaseName = "")
		{
			try
			{
				DetailGroupData.Update(DetailGroup.GDetailID, DetailGroup.DetailName,DetailGroup.MinSubDetailCode,DetailGroup.MaxSubDetailCode,DetailGroup.Description,DetailGroup.GroupTypeCode, null, null, DatabaseName);
			}
			catch
			{
				throw;
			}
	        
		}
	    
		public void Delete(DetailGroupModel DetailgroupM,Guid GuCode, string DatabaseName = "")
		{
            try
            {
                DetailGroupData.Delete(DetailgroupM.GDetailID, null, null, DatabaseName);
            }
            catch
			{
				throw;
			}
	        
		}
	    
		/// <summary>
		/// GuCode is the only filter passed, so the result is whatever DetailGroupData.SelectAll
		/// returns for that code.
		/// </summary>
		public List<DetailGroupModel> SelectAll(Guid GuCode, string DatabaseName = "")
		{
			try
			{
				return DetailGroupData.SelectAll(GuCode, null, null, DatabaseName);
			}
			catch
			{
				throw;
			}
	        
		}
	    
		/// <summary>
		/// Passes the min/max sub-detail code range and gDetailID to the data layer and returns its
		/// ErrorEntity list; unlike the other methods it has no try block.
		/// </summary>
		public List<ErrorEntity> CheckTadakholeCode(string MinSubDetailCode, string MaxSubDetailCode, Guid gDetailID, string DatabaseName = "")
        {
			return DetailGroupData.CheckTadakholeCode(MinSubDetailCode, MaxSubDetailCode, gDetailID, null, null, DatabaseName);
        }
	}
}
