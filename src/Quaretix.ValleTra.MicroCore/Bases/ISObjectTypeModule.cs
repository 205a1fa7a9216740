/*
 * Updates and reads object-type records. UpdateISObjectTypeRequest checks the session's rights,
 * takes the attributes out of the data wrapper, and writes them through sp_update_ISObjectType; it
 * records a logged request with the result code whether or not the rights check passed.
 * ReadISObjectTypeByname loads one type by name using a procedure the caller names. The update
 * path returns RESULT_STATE values cast to int, while the read returns the enum directly.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	/// <summary>
	/// Modul pro práci s ISObject bez specifikace typu
	/// </summary>
	public class ISObjectTypeModule : BaseModule
	{
		#region Constructor
		public ISObjectTypeModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		#endregion

		#region Helping methods
		private int CreateISObjectType()
		{
			int result = 0;
			return result;
		}

		private int StoreISObjectType()
		{
			int result = 0;
			return result;
		}

		private int UpdateISObjectType(ISObjectTypeAttributes inpISObjectType, int inpISObjectTypeID)
		{
			int result = 0;
			SqlParameter[] myParams = new SqlParameter[] {
				new SqlParameter("@intIDISObjectType", inpISObjectTypeID),
				new SqlParameter("@EXECUTEEnabled", inpISObjectType.EXECUTEEnabled),
				new SqlParameter("@ACCESSEnabled", inpISObjectType.ACCESSEnabled),
				new SqlParameter("@READEnabled", inpISObjectType.READEnabled),
				new SqlParameter("@CHANGEEnabled", inpISObjectType.CHANGEEnabled),
				new SqlParameter("@CHANGERIGHTSEnabled", inpISObjectType.CHANGERIGHTSEnabled),
				new SqlParameter("@WRITEEnabled", inpISObjectType.WRITEEnabled),
				new SqlParameter("@DELETEEnabled", inpISObjectType.DELETEEnabled),
				new SqlParameter("@Description", inpISObjectType.Description),
				new SqlParameter("@ConfigName", inpISObjectType.ConfigName),
				new SqlParameter("@ConfigCollection", inpISObjectType.ConfigCollection) };
			try
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_ISObjectType", myParams);
				result = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}
		#endregion

		#region Request Methods
		/// <summary>
		/// The rights check uses FunctionEnum.UNASSIGNED with zero ids and only the session id.
		/// Only EnumCheckResult.OK lets the update run; any other value returns NOTRIGHTS.
		/// </summary>
		public int UpdateISObjectTypeRequest(ISObjectTypeData inpISObjectTypeData, int inpISObjectTypeID, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason)
		{
			int result = 0;
			LoggedRequest logEntry = new LoggedRequest();
			// Starting at Failed means that if CheckRights never sets the result, the request is
			// refused.
			short rightsGrantedResult = (short)EnumCheckResult.Failed;
			ISObjectTypeAttributes isObjectType = new ISObjectTypeAttributes();

			// CheckRights may write its own refusal text into outRefusalReason. On refusal that
			// text is then overwritten with "NOTRIGHTS".
			_MicroCore.Users.Rights.RightsChecking.CheckRights((int)FunctionEnum.UNASSIGNED, 0, 0, inpSessionID, ref outRefusalReason, ref rightsGrantedResult);
			if (rightsGrantedResult == (short)EnumCheckResult.OK)
			{
				SplitISObjectTypeData(inpISObjectTypeData, ref isObjectType);
				result = UpdateISObjectType(isObjectType, inpISObjectTypeID);
				// outAcceptInfo is set only on success, for example "ISObjectType 5 updated" for
				// id 5. On failure the caller's string is left untouched.
				if (result == (int)RESULT_STATE.FINISHED) outAcceptInfo = "ISObjectType " + inpISObjectTypeID + " updated";
			}
			else
			{
				result = (int)RESULT_STATE.NOTRIGHTS;
				outRefusalReason = RESULT_STATE.NOTRIGHTS.ToString();
			}

			// The log entry is written on both branches with local time, and Params holds the
			// numeric result code rather than the enum name.
			logEntry.LoggedOn = DateTime.Now;
			logEntry.Params = "UpdateISObjectType " + inpISObjectTypeID + ": " + result;
			_MicroCore.LoggedRequest.StoreLoggedRequestData(logEntry);
			return result;
		}
		#endregion

		#region Read Methods
		/// <summary>
		/// Metoda vyhledá ISObjecttype podle jména
		/// </summary>
		/// <param name="inpName">Jmeno ISObjektu</param>
		/// <param name="outData">Výstup je data načteného ISObjektu</param>
		/// <param name="ProcedureName">Jméno sql procedúry</param>
		/// <returns>
		/// 10000: INITIALIZED
		/// 10001: FINISHED
		/// 10501: SQLQUERYERROR
		/// 20001: DBITEMNOTEXISTS
		/// </returns>
		/// <remarks>
		/// Tato metoda je specifická pro ISObjektyTable a AccessObjectTable, takže je implementace ponechaná zde, pro ostatní objekty bude použita ISObjectů
		/// </remarks>
		public RESULT_STATE ReadISObjectTypeByname(string inpName, ref BaseData outData, string ProcedureName)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] myParams = new SqlParameter[1];
			// The name is sent as a fixed-length Char parameter.
			myParams[0] = new System.Data.SqlClient.SqlParameter("@strName", System.Data.SqlDbType.Char);
			myParams[0].Value = inpName;
			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);
				if (locReader.Read())
				{
					result = AssignObjectSQLData(ref outData, locReader);
                    // Unlike the reads by external id, the column mapping is built here only when
                    // the row was assigned successfully.
                    if (result == RESULT_STATE.FINISHED) CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					result = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Hands back the same attributes instance held by the wrapper rather than a copy. The
		/// instance the caller created beforehand is replaced, and later changes affect the
		/// wrapper's object too.
		/// </summary>
		private int SplitISObjectTypeData(ISObjectTypeData inpISObjectTypeData, ref ISObjectTypeAttributes outISObjectType)
		{
			int result = 0;
			outISObjectType = inpISObjectTypeData.ISObjectType;
			result = (int)RESULT_STATE.FINISHED;
			return result;
		}
		#endregion
	}
}
