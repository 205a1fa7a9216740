/*
 * Reads the rights holder linked to a role through sp_read_Role and changes a role's rights to an
 * IS object. The change request first finds the account that owns the session and checks that
 * account's rights to the function class. Only on OK does it look up the role's rights holder and
 * update those rights through the rights holder module. A log entry is stored either way. Database
 * errors are written to the error log and reported as SQL_QUERY_ERROR.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using Quaretix.ValleTra.Misc;
	using Quaretix.ValleTra.Misc.Logging;
	using Quaretix.ValleTra.MicroCore;
	using Quaretix.ValleTra.MicroCore.Bases;
	using Quaretix.ValleTra.MicroCore.Users.Rights;
	using Quaretix.ValleTra.MicroCore.Users.Logging;

	public class RoleModule : BaseModule
	{
		/// <summary>
		/// Passes the MicroCore module to BaseModule, so the calls below can reach the database and
		/// other modules through _MicroCore.
		/// </summary>
		public RoleModule(MicroCoreModule inMicroCoreModule):base(inMicroCoreModule)
		{
		}

		// =================================================================
		// read identificator of Rights Holder associated to specified Role
		//
		public int ReadRoleRightsHolderID(int inpRoleID, ref int outRightsHolderID)
		{
			// Returns GetRoleRightsHolderID's code; UpdateRoleRightsToISObject uses it to turn a
			// role into its rights holder.
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			microCoreResult = GetRoleRightsHolderID(inpRoleID, ref outRightsHolderID);
			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets identificator of role rights holder.
		/// </summary>
		/// <param name="inpRoleID">role identificator.</param>
		/// <param name="outRightsHolderID">rights holder identificator to output.</param>
		/// <returns>Result code.</returns>
		private int GetRoleRightsHolderID(int inpRoleID, ref int outRightsHolderID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
      SqlParameter[] sqlParameters = new SqlParameter[1];
      // The role ID, sent as Int32, is the only input to sp_read_Role.
      sqlParameters[0] = new SqlParameter("@ID_role", DbType.Int32);
      sqlParameters[0].Value = inpRoleID;

			try
			{
        SqlDataReader sqlReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Role", sqlParameters);
        // Column 0 of the first row is the rights holder ID. With no row, the out value is kept
        // and FINISHED is returned.
        if(sqlReader.Read())
          outRightsHolderID = sqlReader.GetInt32(0);
        sqlReader.Close();
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// Exceptions are written to the error log file with their source and message and
				// turned into SQL_QUERY_ERROR.
				MessageLogRequest logRequest;
				logRequest = new MessageLogRequest();
				logRequest.Description = err.Source;
				logRequest.Message = err.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal;
				logRequest.LogFileID = LogFileIdentifier.LOGFILE_ERROR; // view on error log file
				logRequest.RequestType = LogRequestType.ERROR;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.SQL_QUERY_ERROR;
			}

			return microCoreResult;
		}

		// //////////////////////////////////////////////////////////////////////////////////////////
		// restricted methods
		// //////////////////////////////////////////////////////////////////////////////////////////

		// =================================================================
		private int CreateRole()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		private int StoreRole()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// changes rights to ISObject for specified role
		//
		private int UpdateRoleRightsToISObjectRequest(int inpISObjectID, RightsToISObject inpRightsToISObject, int inpRoleID, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason)
		{
			int reqFunctionClassID = (int)Quaretix.ValleTra.MicroCore.FunctionEnum.UNASSIGNED;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			LoggedRequest logEntry = new LoggedRequest();
			short rightsGrantedResult = (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.Failed;
			// Starts at 0; ReadSessionOwnerAccountID fills it with the account that owns
			// inpSessionID.
			int sessionOwnerAccountID = 0;

			// The session owner is found first because the rights check below works per account,
			// not per session as CheckRights does.
			_MicroCore.Users.Logging.Session.ReadSessionOwnerAccountID(inpSessionID, ref sessionOwnerAccountID);
			this.UpdateRoleRightsToISObjectSupplyFcID(ref reqFunctionClassID);

			// Tests the owner account against the function class and may write a refusal reason
			// and a check result other than OK.
			_MicroCore.Users.Rights.RightsChecking.CheckRightsToFunctionClass(sessionOwnerAccountID, reqFunctionClassID, ref outRefusalReason, ref rightsGrantedResult);

			// Only OK updates the rights and supplies the accept info; a refused request goes
			// straight to logging.
			if(rightsGrantedResult == (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.OK)
			{
				this.UpdateRoleRightsToISObject(inpISObjectID, inpRightsToISObject, inpRoleID);
				this.UpdateRoleRightsToISObjectSupplyAI(ref outAcceptInfo);
			}

			// The log entry records the accept info, the refusal reason and the role ID, and is
			// stored in every case.
			UpdateRoleRightsToISObjectLogEntry(outAcceptInfo, outRefusalReason, inpRoleID, ref logEntry);
			_MicroCore.LoggedRequest.StoreLoggedRequestData(logEntry);

			return microCoreResult;
		}

		// =================================================================
		// gets function identificator for role rights change
		//
		private int UpdateRoleRightsToISObjectSupplyFcID(ref int outFunctionClassID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// changes rights to ISObject for specified role
		//
		private int UpdateRoleRightsToISObject(int inpISObjectID, RightsToISObject inpRightsToISObject, int inpRoleID)
		{
			// Starts at 0 and stays 0 if sp_read_Role returns no row for the role.
			int rightsHolderID = 0;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			// The role must first be mapped to its rights holder, because rights to IS objects are
			// updated per rights holder.
			this.ReadRoleRightsHolderID(inpRoleID, ref rightsHolderID);

			// Hands the object ID, the rights holder ID and the new rights to the rights holder
			// module, which performs the update.
			_MicroCore.Users.Rights.RightsHolder.UpdateRightsHolderRghtsToISObject(inpISObjectID, rightsHolderID, inpRightsToISObject);

			return microCoreResult;
		}

		// =================================================================
		// gets acceptance info 
		//
		private int UpdateRoleRightsToISObjectSupplyAI(ref string outAcceptInfo)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			
			return microCoreResult;
		}

		// =================================================================
		// logs role rights to ISObject change
		//
		private int UpdateRoleRightsToISObjectLogEntry(string inpAcceptInfo, string inpRefusalReason, int inpRoleID, ref LoggedRequest outLoggedRequest)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		private int SplitRoleData()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}
	}
}
