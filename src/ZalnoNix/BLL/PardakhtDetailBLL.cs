/*
 * Forwards a GPardakhtID lookup and the optional DatabaseName to
 * PardakhtDetailDAL.SelectForEbtalChkp and returns its model unchanged.
 */
using System;
using System.ComponentModel;
using JalnovoAccModel;


namespace ZalnoNix
{
	/// <summary>
	/// Business operations for PardakhtDetail objects.
	/// </summary>
	[DataObject]
	public class PardakhtDetailBLL
	{
		
		public PardakhtDetailModel SelectForEbtalChkp(Guid GPardakhtID, string DatabaseName = "")
		{
			return JalnovoAccData.PardakhtDetailDAL.SelectForEbtalChkp(GPardakhtID, DatabaseName: DatabaseName);
		}
	}
}
