/*
 * Runs the stored-procedure calls shared by stored objects through _MicroCore.DBEngineMod: version
 * check and read, update with caller-built parameters, reads by external id, and saving object
 * changes. Every method catches exceptions and returns a RESULT_STATE instead of throwing. Reads
 * by external id pass through three virtual layers (Request, then Data, then FromDB), so a
 * subclass can override at any level. The sync and async variants mirror each other. The async
 * ones return state and data together in ResultStateWithBaseData, because an async method cannot
 * take ref parameters.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.Misc.Logging;


namespace Quaretix.ValleTra.MicroCore.Bases
{
	public class ISObjectModule : BaseModule
	{
		public const string STOREPROC_GETISOBJECTVERSION = "sp_get_VersionID";
		public const string STOREPROC_CHECKISOBJECTVERSION = "sp_check_VersionID";
		/// <summary>
		/// The check procedure's message is upper-cased before it is compared with this constant,
		/// so the constant must stay upper-case to ever match.
		/// </summary>
		public const string SQLERROR_OLDVERSION_MESSAGE = "OLDVERSION";

		public ISObjectModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#region Base Methods

        /// <summary>
        /// A SqlException becomes DUPLICATEDEXTERNALID only when its whole message equals
        /// BaseConst.STOREPROC_DUPLICATEDSTREXTERNALID, ignoring case; any other SqlException
        /// becomes SQL_QUERY_ERROR. For non-SQL exceptions the base class result is returned. The
        /// base method is still called for SqlException, but its result is then discarded.
        /// </summary>
        protected override RESULT_STATE ProcessStoreObjectError(Exception e)
        {
            RESULT_STATE result = base.ProcessStoreObjectError(e);
            if (e is SqlException)
            {
                if (e.Message.ToUpper() != BaseConst.STOREPROC_DUPLICATEDSTREXTERNALID.ToUpper()) return RESULT_STATE.SQL_QUERY_ERROR;
                else return RESULT_STATE.DUPLICATEDEXTERNALID;
            }
            return result;
        }

		/// <summary>
		/// Returns FINISHED when the check procedure completes, and OLDVERSION when it raises a
		/// SqlException whose message is "OLDVERSION" in any case. Everything else returns
		/// SQL_QUERY_ERROR. Every exception is written to the error log first, the expected
		/// OLDVERSION included.
		/// </summary>
		public RESULT_STATE CheckObjectVersion(int inpIDISObject, int inpVersionID)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] myParams = new SqlParameter[2];
			myParams[0] = new SqlParameter("@intIDISObject", System.Data.DbType.Int32);
			myParams[0].Value = inpIDISObject;
			myParams[1] = new SqlParameter("@intVersionID", System.Data.DbType.Int32);
			myParams[1].Value = inpVersionID;
			try
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery(STOREPROC_CHECKISOBJECTVERSION, myParams);
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                if (e is SqlException) 
                { 
                    // The whole message must match, so a message such as "OLDVERSION: 3" falls
                    // into SQL_QUERY_ERROR rather than OLDVERSION.
                    if (e.Message.ToUpper() != SQLERROR_OLDVERSION_MESSAGE) result = RESULT_STATE.SQL_QUERY_ERROR;
                    else result = RESULT_STATE.OLDVERSION;
                }
				else result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}

		/// <summary>
		/// Awaited counterpart of CheckObjectVersion with the same result mapping and logging.
		/// </summary>
		public async Task<RESULT_STATE> CheckObjectVersionAsync(int inpIDISObject, int inpVersionID)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			System.Data.SqlClient.SqlParameter[] myParams = new SqlParameter[2];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@intIDISObject", System.Data.DbType.Int32);
			myParams[0].Value = inpIDISObject;
			myParams[1] = new System.Data.SqlClient.SqlParameter("@intVersionID", System.Data.DbType.Int32);
			myParams[1].Value = inpVersionID;
			try
			{
				await _MicroCore.DBEngineMod.ExecuteProcedureNonQueryAsync(STOREPROC_CHECKISOBJECTVERSION, myParams);
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				if (e is SqlException)
				{
					if (e.Message.ToUpper() != SQLERROR_OLDVERSION_MESSAGE) result = RESULT_STATE.SQL_QUERY_ERROR;
					else result = RESULT_STATE.OLDVERSION;
				}
				else result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}
		#endregion

		#region Request Methods
		#region Update Request
		/// <summary>
		/// Parameter building is delegated to CreateSqlParams. The scalar the procedure returns
		/// becomes the new VersionID. VersionID stays -1 whenever the procedure is not run or
		/// fails.
		/// </summary>
		public RESULT_STATE UpdateISObjectRequest(BaseData inpObjectData, System.Collections.Generic.List<MappedColumn> columns, string StoreProcedure, bool isProtected, bool encrypt, string keyName, out int VersionID)
		{
			VersionID = -1;
			SqlParameter[] myParams = null;
            RESULT_STATE result = CreateSqlParams(inpObjectData, columns, isProtected, encrypt, keyName, out myParams);

            // If building the parameters did not finish, the database is never called and that
            // state is returned unchanged.
            if (result == RESULT_STATE.FINISHED)
            {
                try
                {
                    // StoreProcedure is passed as both the command text and the third argument.
                    // Convert.ToInt32 turns a null scalar into 0 and throws on DBNull or
                    // non-numeric values, and such a throw is mapped by ProcessStoreObjectError
                    // like a database error.
                    VersionID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar(StoreProcedure, System.Data.CommandType.StoredProcedure, StoreProcedure, myParams));
                    result = RESULT_STATE.FINISHED;
                }
                catch (Exception e)
                {
                    result = ProcessStoreObjectError(e);
                }
            }
			return result;
		}
		#endregion

		#region Helping methods

		#region Read Object Version
		/// <summary>
		/// Reads the current VersionID for an object. A null scalar means no such row and gives
		/// DBITEMNOTEXISTS with outVersionID left at -1. An exception, including a failed
		/// conversion, is logged and gives SQL_QUERY_ERROR.
		/// </summary>
		public RESULT_STATE GetObjectVersion(int inpIDISObject, out int outVersionID)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			outVersionID = -1;
			SqlParameter[] myParams = new SqlParameter[1];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@intIDISObject", System.Data.DbType.Int32);
			myParams[0].Value = inpIDISObject;
			try
			{
				object oResult = _MicroCore.DBEngineMod.ExecuteScalar(STOREPROC_GETISOBJECTVERSION, myParams);
				if (oResult != null)
				{
					outVersionID = Convert.ToInt32(oResult);
					result = RESULT_STATE.FINISHED;
				}
				else result = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}
		#endregion
		#endregion
		#endregion

		#region Read Request Core
		/// <summary>
		/// Public entry of the sync read chain. Overriding here changes the request level without
		/// affecting ReadObjectDataByExternalID.
		/// </summary>
		public virtual RESULT_STATE ReadObjectRequestByExternalID(string inpExternalID, int inpNestID, ref BaseData outData, string ProcedureName, bool objectWithEncryption, bool encryptionActive, string keyName)
		{
			return ReadObjectDataByExternalID(inpExternalID, inpNestID, ref outData, ProcedureName, objectWithEncryption, encryptionActive, keyName);
		}

		/// <summary>
		/// Async entry of the same chain; the loaded data comes back inside the result object
		/// instead of through a ref parameter.
		/// </summary>
		public virtual async Task<ResultStateWithBaseData> ReadObjectRequestByExternalIDAsync(string inpExternalID, int inpNestID, string ProcedureName, bool objectWithEncryption, bool encryptionActive, string keyName)
		{
			return await ReadObjectDataByExternalIDAsync(inpExternalID, inpNestID, ProcedureName, objectWithEncryption, encryptionActive, keyName);
		}
		#endregion

		#region Read Operations
		/// <summary>
		/// Middle layer of the read chain, an override point between the request and the raw
		/// database read.
		/// </summary>
		protected virtual RESULT_STATE ReadObjectDataByExternalID(string inpExternalID, int inpNestID, ref BaseData outData, string ProcedureName, bool objectWithEncryption, bool encryptionActive, string keyName)
		{
			return ReadFromDBByExternalID(inpExternalID, inpNestID, ref outData, ProcedureName, objectWithEncryption, encryptionActive, keyName);
		}

		/// <summary>
		/// Async middle layer, passing straight through to ReadFromDBByExternalIDAsync.
		/// </summary>
		protected virtual async Task<ResultStateWithBaseData> ReadObjectDataByExternalIDAsync(string inpExternalID, int inpNestID, string ProcedureName, bool objectWithEncryption, bool encryptionActive, string keyName)
		{
			return await ReadFromDBByExternalIDAsync(inpExternalID, inpNestID, ProcedureName, objectWithEncryption, encryptionActive, keyName);
		}
		#endregion

		#region Database Operations
		/// <summary>
		/// Metoda provede vyhledání objektu v databázi volaným procedurou.
		/// </summary>
		/// <param name="inpExternalID">Záznam z databáze budem vyhledávat pomoci ExternalID</param>
		/// <param name="inpNestID">Nest</param>
		/// <param name="outData">Objekt s načtenými daty</param>
		/// <param name="ProcedureName">Jmeno SQL Procedury</param>
		/// <returns>
		/// 10000: INITIALIZED
		/// 10001: FINISHED
		/// 10501: SQLQUERYERROR
		/// 20001: DBITEMNOTEXISTS
		/// </returns> 
		protected virtual RESULT_STATE ReadFromDBByExternalID(string inpExternalID, int inpNestID, ref BaseData outData, string ProcedureName, bool objectWithEncryption, bool encryptionActive, string keyName)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int paramsCount = 2;
			// The procedure gets 2 parameters, or 4 when objectWithEncryption is true. Otherwise
			// encryptionActive and keyName are not sent at all. For example, true gives an array
			// of 4 with @bitEncryptData and @strKeyName in slots 2 and 3.
			if (objectWithEncryption) paramsCount += 2;
			System.Data.SqlClient.SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@ExternalID", System.Data.DbType.String);
			myParams[0].Value = inpExternalID;
			myParams[1] = new System.Data.SqlClient.SqlParameter("@NestID", System.Data.DbType.Int32);
			myParams[1].Value = inpNestID;
			if (objectWithEncryption)
			{
				myParams[2] = new System.Data.SqlClient.SqlParameter("@bitEncryptData", System.Data.DbType.Boolean);
				myParams[2].Value = encryptionActive;
				myParams[3] = new System.Data.SqlClient.SqlParameter("@strKeyName", System.Data.DbType.String);
				myParams[3].Value = keyName;
			}
			System.Data.SqlClient.SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);
				// Only the first row is used; any further rows are ignored.
				if (locReader.Read())
				{
					// The column mapping is built even when AssignObjectSQLData returns a failure
					// state, and it is keyed by the lower-cased procedure name. Any exception
					// thrown by either call, such as outData.Data being null, is caught and
					// reported as SQL_QUERY_ERROR.
					result = AssignObjectSQLData(ref outData, locReader);
					CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else result = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				// The reader is closed on every path, including when the procedure or the mapping
				// throws.
				if (locReader != null) locReader.Close();
			}
			return result;
		}

		protected virtual async Task<ResultStateWithBaseData> ReadFromDBByExternalIDAsync(string inpExternalID, int inpNestID, string ProcedureName, bool objectWithEncryption, bool encryptionActive, string keyName)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			// outData starts as null, so AssignObjectSQLData must create the object. When no row
			// is found or an error occurs, null is returned alongside the state.
			BaseData outData = null;
			int paramsCount = 2;
			if (objectWithEncryption) paramsCount += 2;
			System.Data.SqlClient.SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@ExternalID", System.Data.DbType.String);
			myParams[0].Value = inpExternalID;
			myParams[1] = new System.Data.SqlClient.SqlParameter("@NestID", System.Data.DbType.Int32);
			myParams[1].Value = inpNestID;
			if (objectWithEncryption)
			{
				myParams[2] = new System.Data.SqlClient.SqlParameter("@bitEncryptData", System.Data.DbType.Boolean);
				myParams[2].Value = encryptionActive;
				myParams[3] = new System.Data.SqlClient.SqlParameter("@strKeyName", System.Data.DbType.String);
				myParams[3].Value = keyName;
			}
			System.Data.SqlClient.SqlDataReader locReader = null;
			try
			{
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(ProcedureName, myParams);
				if (await locReader.ReadAsync())
				{
					result = AssignObjectSQLData(ref outData, locReader);
					CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else result = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			// The state and the possibly null data are returned together because the async method
			// has no ref parameter.
			return new ResultStateWithBaseData(result, outData);
		}
		#endregion

		#region Save/Read Operations
		/// <summary>
		/// Writes one change record through exch_sp_save_objectchanges with eight named parameters,
		/// whose SQL types are inferred from the argument values. An exception is not written to
		/// the error log; it only turns the result into SQL_QUERY_ERROR.
		/// </summary>
		public RESULT_STATE SaveObjectChanges(int PrimaryKey, int ISObjectType, int SaveState, int IDISObject, string ExternalID, string Props, string States, string ConfigName)
		{
			RESULT_STATE result;
			System.Data.SqlClient.SqlParameter[] myParams = new System.Data.SqlClient.SqlParameter[8];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@intIDObject", PrimaryKey);
			myParams[1] = new System.Data.SqlClient.SqlParameter("@intISObjectType", ISObjectType);
			myParams[2] = new System.Data.SqlClient.SqlParameter("@intIDISobject", IDISObject);
			myParams[3] = new System.Data.SqlClient.SqlParameter("@intSaveState", SaveState);
			myParams[4] = new System.Data.SqlClient.SqlParameter("@strProps", Props);
			myParams[5] = new System.Data.SqlClient.SqlParameter("@strPropStates", States);
			myParams[6] = new System.Data.SqlClient.SqlParameter("@strExternalID", ExternalID);
			myParams[7] = new System.Data.SqlClient.SqlParameter("@strConfigName", ConfigName);
			try
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("exch_sp_save_objectchanges", myParams);
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception)
			{
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}
		#endregion
	}
}
