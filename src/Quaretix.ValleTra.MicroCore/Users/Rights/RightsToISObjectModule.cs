/*
 * Stores, updates and reads the seven rights flags an IS object grants to a rights holder, plus a
 * generic read of a record chosen by holder, function class and object through a procedure named
 * by the caller. Store and update send the same nine parameters and differ only in the procedure
 * and in whether a new ID comes back. Failures are written as MessageLogRequest entries to the
 * ZoneMicroCore log and reported as SQL_QUERY_ERROR rather than thrown. ReadRightsToISObject is
 * the shared row mapper, also used by RightsHolderModule.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Summary description for RightsToISObjectModule.
	/// </summary>
	public class RightsToISObjectModule : BaseModule
	{
		public RightsToISObjectModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		
		/// <summary>
		/// outData is reset to null first, so it stays null when no row arrives or the query fails.
		/// An IDISObject of int.MinValue, the unset marker used by the attribute classes, is sent
		/// as NULL. No row gives DBITEMNOTEXISTS, and the column mapping is built from the
		/// lower-cased procedure name only after AssignObjectSQLData reports FINISHED.
		/// </summary>
		public RESULT_STATE ReadByBindEntities(int RightHolderID, int FunctionClassID , int IDISObject , ref BaseData outData, string ProcedureName)
		{
			outData = null;
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] parameters = new SqlParameter[3];
			parameters[0] = new SqlParameter("@intIDRightHolder", DbType.AnsiStringFixedLength);
			parameters[0].Value = RightHolderID;
			parameters[1] = new SqlParameter("@intIDFunctionClass", DbType.AnsiStringFixedLength);
			parameters[1].Value = FunctionClassID;
			parameters[2] = new SqlParameter("@intIDISObject", DbType.AnsiStringFixedLength);
			parameters[2].Value = (IDISObject != int.MinValue) ? (object)IDISObject : DBNull.Value;
			SqlDataReader reader = null;
			try
			{
				reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, parameters);
			    if (reader.Read())
			    {
				    result = AssignObjectSQLData(ref outData, reader);
					if (result == RESULT_STATE.FINISHED)
					{
						CreateColumnMapping(reader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
					}
				}
				else
				{
					result = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch(Exception ex)
			{
				_MicroCore.WriteError(ex, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (reader != null)
				    reader.Close();
			}
			return result;
		}

		/// <summary>
		/// Store RightsToISObject to RightsHolder
		/// </summary>
		/// <param name="inpISObjectID">ID of ISObject</param>
		/// <param name="inpRightsHolderID">ID of RightsHolder</param>
		/// <param name="inpRightsToISObject">RightsToISObject class instance</param>
		/// <param name="outRightsToISObjectID">ID of stored RightsToISObject in RightsHolder</param>
		/// <returns>Operation result</returns>
		public int StoreRightsToISObject(int inpISObjectID, int inpRightsHolderID, RightsToISObject inpRightsToISObject, ref int outRightsToISObjectID)
		{
			int result = (int)RESULT_STATE.INITIALIZED;

			// Parameter names must match sp_create_RightsToISObject; the scalar it returns becomes
			// outRightsToISObjectID.
			SqlParameter[] parameters = new SqlParameter[9];
			parameters[0] = new SqlParameter("@EXECUTE", DbType.Int16);
			parameters[0].Value = inpRightsToISObject.EXECUTE;
			parameters[1] = new SqlParameter("@ACCESS", DbType.Int16);
			parameters[1].Value = inpRightsToISObject.ACCESS;
			parameters[2] = new SqlParameter("@READ", DbType.Int16);
			parameters[2].Value = inpRightsToISObject.READ;
			parameters[3] = new SqlParameter("@CHANGE", DbType.Int16);
			parameters[3].Value = inpRightsToISObject.CHANGE;
			parameters[4] = new SqlParameter("@CHANGE_RIGHTS", DbType.Int16);
			parameters[4].Value = inpRightsToISObject.CHANGERIGHTS;
			parameters[5] = new SqlParameter("@WRITE", DbType.Int16);
			parameters[5].Value = inpRightsToISObject.WRITE;
			parameters[6] = new SqlParameter("@DELETE", DbType.Int16);
			parameters[6].Value = inpRightsToISObject.DELETE;
			parameters[7] = new SqlParameter("@IDISObject", DbType.Int32);
			parameters[7].Value = inpISObjectID;
			parameters[8] = new SqlParameter("@IDRightsHolder", DbType.Int32);
			parameters[8].Value = inpRightsHolderID;
			try
			{
				outRightsToISObjectID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_RightsToISObject", parameters));
				result = (int)RESULT_STATE.FINISHED;
			}
			catch(Exception exc)
			{
				// Exceptions are logged through LogObjectMod, with the exception's Source as the
				// description and its Message, instead of through WriteError; nothing is rolled
				// back here.
				MessageLogRequest logRequest = new MessageLogRequest();
				logRequest.Description = exc.Source;
				logRequest.Message = exc.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal; 
				logRequest.LogFileID = LogFileIdentifier.ZoneMicroCore; 
				logRequest.RequestType = LogRequestType.Message;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
                
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}

		/// <summary>
		/// If no row comes back, outRightsToISObject keeps whatever the caller passed and the
		/// result is still FINISHED. A missing row therefore cannot be told from a found one by the
		/// state alone.
		/// </summary>
		public int GetRightsToISObject(int inpISObjectID, int inpRightsHolderID, 
			ref RightsToISObject outRightsToISObject)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			SqlParameter[] parameters = new SqlParameter[2];
			parameters[0] = new SqlParameter("@IDISObject", DbType.Int32);
			parameters[0].Value = inpISObjectID;
			parameters[1] = new SqlParameter("@IDRightsHolder", DbType.Int32);
			parameters[1].Value = inpRightsHolderID;
			try
			{
				SqlDataReader locReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_RightsToISObject", parameters);
				if (locReader.Read())
					outRightsToISObject = ReadRightsToISObject(locReader);
				locReader.Close();
				result = (int)RESULT_STATE.FINISHED;
			}
			catch(Exception exc)
			{
				MessageLogRequest logRequest = new MessageLogRequest();
				logRequest.Description = exc.Source;
				logRequest.Message = exc.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal; 
				logRequest.LogFileID = LogFileIdentifier.ZoneMicroCore; 
				logRequest.RequestType = LogRequestType.Message;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
				
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}
		
		/// <summary>
		/// Sends the same nine parameters as StoreRightsToISObject to sp_update_RightsToISObject,
		/// which picks the row by object and holder IDs. Only the state is returned.
		/// </summary>
		public int UpdateRightsToISObject(int inpISObjectID, int inpRightsHolderID, RightsToISObject inpRightsToISObject)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			
			SqlParameter[] parameters = new SqlParameter[9];
			parameters[0] = new SqlParameter("@EXECUTE", DbType.Int16);
			parameters[0].Value = inpRightsToISObject.EXECUTE;
			parameters[1] = new SqlParameter("@ACCESS", DbType.Int16);
			parameters[1].Value = inpRightsToISObject.ACCESS;
			parameters[2] = new SqlParameter("@READ", DbType.Int16);
			parameters[2].Value = inpRightsToISObject.READ;
			parameters[3] = new SqlParameter("@CHANGE", DbType.Int16);
			parameters[3].Value = inpRightsToISObject.CHANGE;
			parameters[4] = new SqlParameter("@CHANGE_RIGHTS", DbType.Int16);
			parameters[4].Value = inpRightsToISObject.CHANGERIGHTS;
			parameters[5] = new SqlParameter("@WRITE", DbType.Int16);
			parameters[5].Value = inpRightsToISObject.WRITE;
			parameters[6] = new SqlParameter("@DELETE", DbType.Int16);
			parameters[6].Value = inpRightsToISObject.DELETE;
			parameters[7] = new SqlParameter("@IDISObject", DbType.Int32);
			parameters[7].Value = inpISObjectID;
			parameters[8] = new SqlParameter("@IDRightsHolder", DbType.Int32);
			parameters[8].Value = inpRightsHolderID;
			try
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_RightsToISObject", parameters);
				result = (int)RESULT_STATE.FINISHED;
			}
			catch(Exception exc)
			{
				MessageLogRequest logRequest = new MessageLogRequest();
				logRequest.Description = exc.Source;
				logRequest.Message = exc.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal; 
				logRequest.LogFileID = LogFileIdentifier.ZoneMicroCore; 
				logRequest.RequestType = LogRequestType.Message;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
                result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}

		// one row of sp_read_RightsToISObject / sp_read_RightsHolderRights
		internal static RightsToISObject ReadRightsToISObject(SqlDataReader inpReader)
		{
			RightsToISObject rights = new RightsToISObject();
			rights.EXECUTE = inpReader.GetInt16(0);
			rights.ACCESS = inpReader.GetInt16(1);
			rights.READ = inpReader.GetInt16(2);
			rights.CHANGE = inpReader.GetInt16(3);
			rights.CHANGERIGHTS = inpReader.GetInt16(4);
			rights.WRITE = inpReader.GetInt16(5);
			rights.DELETE = inpReader.GetInt16(6);
			rights.IDRightsHolder = inpReader.GetInt32(7);
			rights.IDISObject = inpReader.GetInt32(8);
			return rights;
		}
	}
}
