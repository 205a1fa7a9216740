using System;
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore 
{
	/// <summary>
	/// Means for reading and creating LoggedRequests
	/// </summary>
	public class LoggedRequestModule : BaseModule 
	{
		public LoggedRequestModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule) {;}

		/// <summary>
		/// Stores new LoggedRequest data
		/// </summary>
		/// <param name="inpLoggedRequest"></param>
		/// <returns></returns>
		public int StoreLoggedRequestData(LoggedRequest inpLoggedRequest)
		{			
			int result = 0;
			return result;
		}

		
		/// <summary>
		/// Stores new Logged Request Object 
		/// </summary>
		/// <returns></returns>
		private int StoreLoggedRequest(LoggedRequest inpLoggedRequest)
		{
			int result = 0;
			return result;
		}

		private int ReadLoggedRequestRequest()
		{
			int result = 0;
			return result;
		}
	}
}
