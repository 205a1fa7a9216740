/*
 * Writes one logged request through a fixed stored procedure and returns a RESULT_STATE value cast
 * to int.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.Misc.Logging;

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
			// The private writer's status is returned unchanged.
			result = StoreLoggedRequest(inpLoggedRequest);
			return result;
		}

		
		/// <summary>
		/// Stores new Logged Request Object 
		/// </summary>
		/// <returns></returns>
		private int StoreLoggedRequest(LoggedRequest inpLoggedRequest)
		{
			int result = 0;

			SqlParameter[] parameters = new SqlParameter[]{
				new SqlParameter("@RequestType",	SqlDbType.SmallInt),
				new SqlParameter("@LoggedOn",		SqlDbType.DateTime2),
				new SqlParameter("@Params",		SqlDbType.NVarChar),
				new SqlParameter("@IDAccount",		SqlDbType.Int)};

			// Each field goes into the parameter at the matching position: request type as
			// smallint, timestamp as datetime2, parameters as nvarchar and account ID as int.
			parameters[0].Value = inpLoggedRequest.RequestType;
			parameters[1].Value = inpLoggedRequest.LoggedOn;
			parameters[2].Value = inpLoggedRequest.Params;
			parameters[3].Value = inpLoggedRequest.IDAccount;

			try
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_create_LoggedRequest", parameters);
				result = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				// Failures go through WriteError, so the core's LastError reflects them, and the
				// caller gets SQL_QUERY_ERROR instead of an exception.
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}

		private int ReadLoggedRequestRequest()
		{
			int result = 0;
			return result;
		}
	}
}
