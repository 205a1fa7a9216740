/*
 * Gives data modules a shared base for running stored procedures and text queries through
 * _MicroCore.DBEngineMod and turning result rows into BaseData objects. The single-row and
 * collection reads run a command, copy each row's columns into a BaseData with
 * AssignObjectSQLData, and attach a column-name-to-index map that CreateColumnMapping builds or
 * reuses from a cache held on _MicroCore. Writes build their parameters by reflecting over the
 * fields of BaseData.Attributes in CreateSqlParams, where SetSqlValue turns sentinel values into
 * database nulls. Most failures are caught, reported through _MicroCore.WriteError and returned as
 * RESULT_STATE codes rather than thrown. Many synchronous methods have an async twin that returns
 * a small result class instead of ref or out parameters, and OpenKey and CloseKey keep a
 * per-instance, case-insensitive reference count for each symmetric key name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;


using System.Data.SqlClient;
using System.Data;

using System.Threading.Tasks;
using System.Diagnostics;


using Quaretix.ValleTra.BusinessLayer.BusinessConfig;

using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.BusinessLayer.DynSql;

namespace Quaretix.ValleTra.MicroCore
{
	/// <summary>
	/// Instances are bound to one MicroCoreModule, whose database engine, error log and
	/// column-mapping cache every method uses. The key counters below are held per instance, so two
	/// BaseModule objects track opened keys separately.
	/// </summary>
	public class BaseModule
	{
		/// <summary>
		/// Async methods cannot take ref or out parameters, so the async read paths return the
		/// status and the read BaseData together in this holder. Data stays null when no row was
		/// read.
		/// </summary>
		public class ResultStateWithBaseData
		{
			public RESULT_STATE State;
			public BaseData Data;

			public ResultStateWithBaseData (RESULT_STATE state, BaseData data)
			{
				State = state;
				Data = data;
			}
		}

		/// <summary>
		/// Carries the Hashtable filled by LoadIDsAsync, LoadISObjectIDsAsync and
		/// LoadExternalIDsAsync together with the status. On failure the table holds whatever rows
		/// were added before the error.
		/// </summary>
		public class ResultStateWithTable
		{
			public RESULT_STATE State;
			public Hashtable Table;

			public ResultStateWithTable (RESULT_STATE state, Hashtable table)
			{
				State = state;
				Table = table;
			}
		}

		/// <summary>
		/// Holder for async collection reads. Count is kept separate from List.Count because the
		/// count path can report a figure that differs from the entries in the list.
		/// </summary>
		public class ResultStateWithDataList
		{
			public RESULT_STATE State;
			public DataList List;
			public int Count = 0;

			public ResultStateWithDataList (RESULT_STATE state, DataList list)
			{
				State = state;
				List = list;
				// Reading list.Count here means a null list throws a NullReferenceException in
				// both constructors, since the second one chains to this one.
				Count = list.Count;
			}

			/// <summary>
			/// Used by ReadCollectionCountAsync. The chained constructor first copies list.Count
			/// and this body then overwrites it, so a list holding 20 entries can be reported with
			/// a Count of 100.
			/// </summary>
			public ResultStateWithDataList (RESULT_STATE state, DataList list, int count) : this(state, list)
			{
				Count = count;
			}
		}

		/// <summary>
		/// Holder for the async ExtID loaders. Its status field is named ResultState here, not
		/// State as in the other holders.
		/// </summary>
		public class ResultStateStringDict
		{
			public RESULT_STATE ResultState;
			public StringDictionary Dict;

			public ResultStateStringDict (RESULT_STATE state, StringDictionary dict)
			{
				ResultState = state;
				Dict = dict;
			}
		}

		/// <summary>
		/// Returned by ReadCollectionDataRequestAsync so the caller gets the query text, with its
		/// parameters rendered, alongside the status.
		/// </summary>
		public class ResultStateQuery
		{
			public RESULT_STATE State;
			public string Query;

			public ResultStateQuery (RESULT_STATE state, string query)
			{
				State = state;
				Query = query;
			}
		}

		/// <summary>
		/// Source of DBEngineMod, WriteError, LastException, IsLockedKey and the shared
		/// ColumnMapping cache. It is set once by the constructor and never checked for null, so a
		/// null module fails on the first database call.
		/// </summary>
		protected MicroCoreModule _MicroCore;

		/// <summary>
		/// Reference count for one key. Close stops at zero, so extra closes never drive it
		/// negative: Open, Close, Close leaves 0.
		/// </summary>
		private class KeyCounter
		{
			public int Count
			{
				get { return _count; }
			}

			public void Open ()
			{
				_count++;
			}

			public void Close ()
			{
				if (_count > 0)
					_count--;
			}

			int _count = 0;
		}

		/// <summary>
		/// Maps upper-cased key names to counters, which makes names case-insensitive: 'MyKey' and
		/// 'MYKEY' share one counter.
		/// </summary>
		private class KeyCounters : Dictionary<string, KeyCounter>
		{
			/// <summary>
			/// Creates and stores a zero counter on first lookup, so a plain query such as
			/// IsOpened, or CloseKey's lookup, still adds an entry for an unseen name.
			/// </summary>
			public KeyCounter GetCounter (string keyName)
			{
				KeyCounter res = null;

				if (ContainsKey(keyName.ToUpper()))
					res = this[keyName.ToUpper()];
				else
				{
					res = new KeyCounter();
					Add(keyName.ToUpper(), res);
				}

				return res;
			}

			public void Open (string keyName)
			{
				KeyCounter counter = GetCounter(keyName);

				counter.Open();
			}

			/// <summary>
			/// True while at least one Open has not been matched by a Close.
			/// </summary>
			public bool IsOpened (string keyName)
			{
				KeyCounter counter = GetCounter(keyName);

				return (counter.Count > 0);
			}

			/// <summary>
			/// Checks for the key first, so closing an unknown name does nothing and creates no
			/// entry.
			/// </summary>
			public void Close (string keyName)
			{
				if (ContainsKey(keyName.ToUpper()))
				{
					KeyCounter counter = GetCounter(keyName);

					counter.Close();
				}
			}
		}

		/// <summary>
		/// Per-instance state read and changed only by OpenKey and CloseKey; it is not shared
		/// through _MicroCore.
		/// </summary>
		private KeyCounters _keyCounters = new KeyCounters();

		public BaseModule(MicroCoreModule inMicroCoreModule)
		{
			_MicroCore = inMicroCoreModule;
		}

		#region Reader
		/// <summary>
		/// Reads one row by several integer foreign keys. outData is cleared first, so the caller's
		/// old object is dropped even when the read fails.
		/// </summary>
		public RESULT_STATE ReadObjectRequest(string[] ForeignKeys, object[] ForeignKeyValues,
			ref BaseData outData, string procedureName, bool isProtected,
			bool useEncryption, string keyName)
		{
			outData = null;
			return ReadFromDB(ForeignKeys, ForeignKeyValues, ref outData, procedureName, isProtected, useEncryption, keyName);
		}

		/// <summary>
		/// Builds one Int32 parameter per foreign key, named '@' plus the key name, with values
		/// paired by index, so ForeignKeyValues must be at least as long as ForeignKeys. When
		/// isProtected is set, the encryption flag and key name take the last two slots: 2 keys
		/// give 4 parameters, with the flag at index 2 and the name at index 3.
		/// </summary>
		private RESULT_STATE ReadFromDB(string[] ForeignKeys, object[] ForeignKeyValues,
			ref BaseData outData, string procedureName, bool isProtected,
			bool useEncryption, string keyName)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			int paramsCount = ForeignKeys.Length;
			if (isProtected)
				paramsCount += 2;

			SqlParameter[] myParams = new SqlParameter[paramsCount];
			for (int i = 0; i < ForeignKeys.Length; i++)
			{
				myParams[i] = new SqlParameter("@" + ForeignKeys[i], DbType.Int32);
				myParams[i].Value = ForeignKeyValues[i];
			}

			if (isProtected)
			{
				myParams[paramsCount - 2] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[paramsCount - 1] = new SqlParameter("strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(procedureName, CommandType.StoredProcedure, procedureName, myParams);

				// Only the first row is used and any further rows are ignored. An empty result
				// yields DBITEMNOTEXISTS with outData still null.
				if (locReader.Read())
				{
					// The column map is attached only when the copy succeeded, because
					// outData.Data must exist to receive it. It is keyed by the lower-cased
					// procedure name and the column count.
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				// Wraps the exception with the procedure name so the log shows which call failed.
				// The method then returns SQL_QUERY_ERROR instead of throwing.
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				// Runs on every exit path, including the error path, so the reader is always
				// closed and disposed once it was obtained.
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		public RESULT_STATE ReadObjectRequest(int inpKeyID, ref BaseData outData, string ProcedureName,
			string primaryKeyLabel, int inpLanguageID)
		{
			outData = null;
			return ReadFromDB(inpKeyID, ref outData, ProcedureName, primaryKeyLabel, inpLanguageID);
		}

		public RESULT_STATE ReadObjectRequest(long inpKeyID, ref BaseData outData, string ProcedureName,
			string primaryKeyLabel, int inpLanguageID)
		{
			outData = null;
			return ReadFromDB(inpKeyID, ref outData, ProcedureName, primaryKeyLabel, inpLanguageID);
		}

		/// <summary>
		/// Protected read. When isProtected is set, the stored procedure also receives the
		/// encryption flag and the key name.
		/// </summary>
		public RESULT_STATE ReadObjectRequest(int inpKeyID, ref BaseData outData,
			string ProcedureName, string primaryKeyLabel, bool isProtected, bool useEncryption, string keyName)
		{
			outData = null;
			return ReadFromDB(inpKeyID, ref outData, ProcedureName, primaryKeyLabel, isProtected, useEncryption, keyName);
		}

		/// <summary>
		/// Async form of the protected Int32 read. It has no ref parameter, so the row comes back
		/// inside the ResultStateWithBaseData.
		/// </summary>
		public async Task<ResultStateWithBaseData> ReadObjectRequestAsync (int inpKeyID, string ProcedureName, string primaryKeyLabel, bool isProtected, bool useEncryption, string keyName)
		{
			return await ReadFromDBAsync(inpKeyID, ProcedureName, primaryKeyLabel, isProtected, useEncryption, keyName);
		}

		public async Task<ResultStateWithBaseData> ReadObjectRequestAsync (long inpKeyID, string ProcedureName, string primaryKeyLabel, bool isProtected, bool useEncryption, string keyName)
		{
			return await ReadFromDBAsync(inpKeyID, ProcedureName, primaryKeyLabel, isProtected, useEncryption, keyName);
		}

		public RESULT_STATE ReadObjectRequest(long inpKeyID, ref BaseData outData,
			string ProcedureName, string primaryKeyLabel, bool isProtected, bool useEncryption, string keyName)
		{
			outData = null;
			return ReadFromDB(inpKeyID, ref outData, ProcedureName, primaryKeyLabel, isProtected, useEncryption, keyName);
		}


		/// <summary>
		/// vrati BaseData prvniho radku
		/// </summary>
		/// <param name="outData"></param>
		/// <param name="ProcedureName"></param>
		/// <param name="myParams"></param>
		/// <returns></returns>
		public RESULT_STATE ReadObjectByParams(ref BaseData outData, string ProcedureName, SqlParameter[] myParams)
		{
			// The caller supplies the full parameter set. outData is not reset first, so on
			// DBITEMNOTEXISTS the caller's previous object remains. Errors are logged as the raw
			// exception, without the procedure name.
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlDataReader reader = null;

			try
			{
				reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);
				if (reader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, reader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(reader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
			return myResult;
		}

		//ret RESULT_STATE.SQL_QUERY_ERROR, RESULT_STATE.SQL_CONNECTION_FAILED, RESULT_STATE.DBITEMNOTEXISTS, RESULT_STATE.FINISHED
		//jen se skrovne hlaseni chyby
		public RESULT_STATE ReadObjectRequestWithLang(int inpKeyID, ref BaseData outData, string ProcedureName,
			string primaryKeyLabel, int inpIDLanguage, int inpIDDefLang, bool isProtected, bool useEncryption, string keyName)
		{
			// Sends three Int32 parameters (key, @intIDLanguage, @intIDDefLanguage). When
			// protected, the encryption flag and key name go into slots 3 and 4, giving 3 or 5
			// parameters in all.
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			outData = null;

			//naplneni parametru SQL procedury
			int paramsCount = 3;
			if (isProtected)
				paramsCount += 2;

			SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new SqlParameter("@" + primaryKeyLabel, DbType.Int32);
			myParams[0].Value = inpKeyID;

			myParams[1] = new SqlParameter("@intIDLanguage", DbType.Int32);
			myParams[1].Value = inpIDLanguage;

			myParams[2] = new SqlParameter("@intIDDefLanguage", DbType.Int32);
			myParams[2].Value = inpIDDefLang;

			if (isProtected)
			{
				myParams[3] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[4] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				// otevrit pripojeni k databazi
				locReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		/// <summary>
		/// Same parameter layout as the synchronous Int32 ReadObjectRequestWithLang. It returns the
		/// status and the data together because an async method cannot set a ref argument.
		/// </summary>
		public async Task<ResultStateWithBaseData> ReadObjectRequestWithLangAsync (int inpKeyID, string ProcedureName, string primaryKeyLabel, int inpIDLanguage, int inpIDDefLang, bool isProtected, bool useEncryption, string keyName)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			BaseData outData = null;

			//naplneni parametru SQL procedury
			int paramsCount = 3;
			if (isProtected)
				paramsCount += 2;

			SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new SqlParameter("@" + primaryKeyLabel, DbType.Int32);
			myParams[0].Value = inpKeyID;

			myParams[1] = new SqlParameter("@intIDLanguage", DbType.Int32);
			myParams[1].Value = inpIDLanguage;

			myParams[2] = new SqlParameter("@intIDDefLanguage", DbType.Int32);
			myParams[2].Value = inpIDDefLang;

			if (isProtected)
			{
				myParams[3] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[4] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				// otevrit pripojeni k databazi
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(ProcedureName, myParams);

				if (locReader.Read())
				{
					result = AssignObjectSQLData(ref outData, locReader);
					if (result == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
					result = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);

				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
				}
			}
			return new ResultStateWithBaseData(result, outData);
		}

		//ret RESULT_STATE.SQL_QUERY_ERROR, RESULT_STATE.SQL_CONNECTION_FAILED, RESULT_STATE.DBITEMNOTEXISTS, RESULT_STATE.FINISHED
		//jen se skrovne hlaseni chyby

		public RESULT_STATE ReadObjectRequestWithLang(long inpKeyID, ref BaseData outData, string ProcedureName,
			string primaryKeyLabel, int inpIDLanguage, int inpIDDefLang, bool isProtected, bool useEncryption, string keyName)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			outData = null;

			//naplneni parametru SQL procedury
			int paramsCount = 3;
			if (isProtected)
				paramsCount += 2;

			SqlParameter[] myParams = new SqlParameter[paramsCount];
			// The long overload differs from the int one only in typing the key parameter as
			// Int64.
			myParams[0] = new SqlParameter("@" + primaryKeyLabel, DbType.Int64);
			myParams[0].Value = inpKeyID;

			myParams[1] = new SqlParameter("@intIDLanguage", DbType.Int32);
			myParams[1].Value = inpIDLanguage;

			myParams[2] = new SqlParameter("@intIDDefLanguage", DbType.Int32);
			myParams[2].Value = inpIDDefLang;

			if (isProtected)
			{
				myParams[3] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[4] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				// otevrit pripojeni k databazi
				locReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Shared single-key reader for the protected overloads. It builds one key parameter, plus
		/// two more when isProtected is set, so the array has 1 or 3 slots.
		/// </summary>
		private RESULT_STATE ReadFromDB(int inpKey, ref BaseData outData,
			string procedureName, string PrimaryKey, bool isProtected, bool useEncryption, string keyName)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			int paramsCount = 1;
			if (isProtected)
				paramsCount += 2;
			SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new SqlParameter("@" + PrimaryKey, DbType.Int32);
			myParams[0].Value = inpKey;

			if (isProtected)
			{
				myParams[1] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[2] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(procedureName, CommandType.StoredProcedure, procedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
				{
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		/// <summary>
		/// Async twin of the Int32 protected ReadFromDB. It builds the same 1 or 3 parameters and
		/// wraps the result, since async methods cannot set ref arguments.
		/// </summary>
		private async Task<ResultStateWithBaseData> ReadFromDBAsync (int inpKey, string procedureName, string PrimaryKey, bool isProtected, bool useEncryption, string keyName)
		{
			BaseData outData = null;
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int paramsCount = 1;
			if (isProtected)
				paramsCount += 2;
			SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new SqlParameter("@" + PrimaryKey, DbType.Int32);
			myParams[0].Value = inpKey;

			if (isProtected)
			{
				myParams[1] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[2] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(procedureName, CommandType.StoredProcedure, procedureName, myParams);

				if (await locReader.ReadAsync())
				{
					result = AssignObjectSQLData(ref outData, locReader);
					if (result == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
				{
					result = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
				}
			}
			return new ResultStateWithBaseData(result, outData);
		}

		/// <summary>
		/// Same as the Int32 async reader, except that the key parameter is typed Int64.
		/// </summary>
		private async Task<ResultStateWithBaseData> ReadFromDBAsync (long inpKey, string procedureName, string PrimaryKey, bool isProtected, bool useEncryption, string keyName)
		{
			BaseData outData = null;
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int paramsCount = 1;
			if (isProtected)
				paramsCount += 2;
			SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new SqlParameter("@" + PrimaryKey, DbType.Int64);
			myParams[0].Value = inpKey;

			if (isProtected)
			{
				myParams[1] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[2] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(procedureName, CommandType.StoredProcedure, procedureName, myParams);

				if (await locReader.ReadAsync())
				{
					result = AssignObjectSQLData(ref outData, locReader);
					if (result == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
				{
					result = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
				}
			}
			return new ResultStateWithBaseData(result, outData);
		}

		/// <summary>
		/// Int64 counterpart of the protected ReadFromDB above.
		/// </summary>
		private RESULT_STATE ReadFromDB(long inpKey, ref BaseData outData,
			string procedureName, string PrimaryKey, bool isProtected, bool useEncryption, string keyName)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			int paramsCount = 1;
			if (isProtected)
				paramsCount += 2;
			SqlParameter[] myParams = new SqlParameter[paramsCount];
			myParams[0] = new SqlParameter("@" + PrimaryKey, DbType.Int64);
			myParams[0].Value = inpKey;

			if (isProtected)
			{
				myParams[1] = new SqlParameter("@bitEncryptData", useEncryption);
				myParams[2] = new SqlParameter("@strKeyname", keyName);
			}

			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(procedureName, CommandType.StoredProcedure, procedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
				{
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		private RESULT_STATE ReadFromDB(int inpKey, ref BaseData outData,
			string procedureName, string PrimaryKey, int inpLanguageID)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[2];
			myParams[0] = new SqlParameter("@" + PrimaryKey, DbType.Int32);
			myParams[0].Value = inpKey;

			myParams[1] = new SqlParameter("@intIDLanguage", DbType.Int32);
			myParams[1].Value = inpLanguageID;

			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(procedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		/// <summary>
		/// Int64 counterpart of the language read above.
		/// </summary>
		private RESULT_STATE ReadFromDB(long inpKey, ref BaseData outData,
			string procedureName, string PrimaryKey, int inpLanguageID)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[2];
			myParams[0] = new SqlParameter("@" + PrimaryKey, DbType.Int64);
			myParams[0].Value = inpKey;

			myParams[1] = new SqlParameter("@intIDLanguage", DbType.Int32);
			myParams[1].Value = inpLanguageID;

			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(procedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);

				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		/// <summary>
		/// Turns the current reader row into a fresh BaseData sized to the column count and copies
		/// the values by position, so the column order of the result defines the order in
		/// BaseData.Data. Database nulls arrive as DBNull.Value, as SqlDataReader.GetValue returns
		/// them. Any exception is logged and reported as SQL_QUERY_ERROR, and outData may then
		/// already point at a partly filled object.
		/// </summary>
		protected RESULT_STATE AssignObjectSQLData(ref BaseData outData, SqlDataReader inpReader)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			try
			{
				// pocet sloupcu v tabulce
				int objectAttributeCount = inpReader.FieldCount;
				outData = new BaseData(objectAttributeCount);

				for (int i = 0; i < objectAttributeCount; i++)
				{
					outData.Data.Add(inpReader.GetValue(i));
				}
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return myResult;
		}

		/// <summary>
		/// Cache hook for subclasses. The base version always clears outData and reports
		/// NOTIMPLEMENT, so no data comes from it unless a subclass overrides it.
		/// </summary>
		protected virtual RESULT_STATE AssignFromCache(int inpKeyID, ref BaseData outData)
		{
			outData = null;
			return RESULT_STATE.NOTIMPLEMENT;
		}

		/// <summary>
		/// The base version stores nothing and reports NOTIMPLEMENT.
		/// </summary>
		protected virtual RESULT_STATE SaveToCache(int inpKeyID, BaseData outData)
		{
			return RESULT_STATE.NOTIMPLEMENT;
		}
		#endregion

		#region Create
		// pokud aktualizuje - parametry mohou mit hodnoty null

		// pokud je vraceno RESULT_STATE.FINISHED
		// u aktualizace - vzdy
		// u nove polozky - lze zjisti navratovou hodnotu funkce 
		public virtual RESULT_STATE CreateObjectRequest(BaseData inpObjectData, List<MappedColumn> columns, string StoreProcedure,
			bool isProtected, bool encrypt, string keyName)
		{
			// Parameters come from CreateSqlParams. The procedure runs only if every mapped column
			// was found on the attributes object; otherwise that method's error code is returned
			// unchanged.
			SqlParameter[] Parameters = null;
			RESULT_STATE myResult = CreateSqlParams(inpObjectData, columns, isProtected, encrypt, keyName, out Parameters);
			
			if (myResult == RESULT_STATE.FINISHED)
			{
				try
				{
					// The scalar returned by the procedure becomes the object's primary key,
					// converted to Int64 or Int32 according to IsLongPrimaryKey. A null result
					// converts to 0, while a DBNull result makes Convert throw
					// InvalidCastException, which is handled by the catch below.
					object o = _MicroCore.DBEngineMod.ExecuteScalar(StoreProcedure, CommandType.StoredProcedure, StoreProcedure, Parameters);
					if (inpObjectData.Attributes.IsLongPrimaryKey)
						inpObjectData.Attributes.SetPrimaryKey(Convert.ToInt64(o));
					else
						inpObjectData.Attributes.SetPrimaryKey(Convert.ToInt32(o));

					myResult = RESULT_STATE.FINISHED;
				}
				catch (Exception e)
				{
					// Attaches the procedure name and parameter array to the exception before
					// ProcessStoreObjectError sees it, so an override or the log can inspect them.
					e.Data.Add("StoreProcedure", StoreProcedure);
					e.Data.Add("Parameters", Parameters);

					myResult = ProcessStoreObjectError(e);
				}
			}
			return myResult;
		}

		/// <summary>
		/// Async form of CreateObjectRequest, with the same parameter building and primary-key
		/// assignment.
		/// </summary>
		public virtual async Task<RESULT_STATE> CreateObjectRequestAsync (BaseData inpObjectData, List<MappedColumn> columns, string StoreProcedure, bool isProtected, bool encrypt, string keyName)
		{
			SqlParameter[] Parameters = null;
			RESULT_STATE result = CreateSqlParams(inpObjectData, columns, isProtected, encrypt, keyName, out Parameters);

			if (result == RESULT_STATE.FINISHED)
			{
				try
				{
					object o = await _MicroCore.DBEngineMod.ExecuteScalarAsync(StoreProcedure, CommandType.StoredProcedure, StoreProcedure, Parameters);
					if (inpObjectData.Attributes.IsLongPrimaryKey)
						inpObjectData.Attributes.SetPrimaryKey(Convert.ToInt64(o));
					else
						inpObjectData.Attributes.SetPrimaryKey(Convert.ToInt32(o));

					result = RESULT_STATE.FINISHED;
				}
				catch (Exception e)
				{
					e.Data.Add("StoreProcedure", StoreProcedure);
					e.Data.Add("Parameters", Parameters);

					result = ProcessStoreObjectError(e);
				}
			}
			return result;
		}

		/// <summary>
		/// Exposes the MicroCore module's LastException; this class keeps no exception of its own.
		/// </summary>
		public Exception LastException
		{
			get { return _MicroCore.LastException; }
		}

		/// <summary>
		/// Single error exit for create, update and ExecuteRequest. Subclasses can override it to
		/// map specific database errors to other RESULT_STATE codes; the base version logs the
		/// error and returns SQL_QUERY_ERROR.
		/// </summary>
		protected virtual RESULT_STATE ProcessStoreObjectError(Exception e)
		{
			_MicroCore.WriteError(e);
			return RESULT_STATE.SQL_QUERY_ERROR;
		}
		#endregion

		#region Update
		/// <summary>
		/// Builds its parameters the same way as creation but executes without reading a result, so
		/// the attributes object is left unchanged.
		/// </summary>
		public RESULT_STATE UpdateObjectRequest(BaseData inpObjectData, List<MappedColumn> columns, 
			string StoreProcedure,	bool isProtected, bool encrypt, string keyName)
		{
			SqlParameter[] Parameters = null;
			RESULT_STATE myResult = CreateSqlParams(inpObjectData, columns, isProtected, encrypt, keyName, out Parameters);
			
			if (myResult == RESULT_STATE.FINISHED)
			{
				try
				{
					_MicroCore.DBEngineMod.ExecuteNonQuery(StoreProcedure, CommandType.StoredProcedure, StoreProcedure, Parameters);
					myResult = RESULT_STATE.FINISHED;
				}
				catch (Exception e)
				{
					myResult = ProcessStoreObjectError(e);
				}
			}
			return myResult;
		}

		public async Task<RESULT_STATE> UpdateObjectRequestAsync (BaseData inpObjectData, List<MappedColumn> columns, string StoreProcedure, bool isProtected, bool encrypt, string keyName)
		{
			SqlParameter[] Parameters = null;
			RESULT_STATE result = CreateSqlParams(inpObjectData, columns, isProtected, encrypt, keyName, out Parameters);

			if (result == RESULT_STATE.FINISHED)
			{
				try
				{
					await _MicroCore.DBEngineMod.ExecuteNonQueryAsync(StoreProcedure, CommandType.StoredProcedure, StoreProcedure, Parameters);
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

		/// <summary>
		/// Runs a stored procedure with caller-built parameters and reads no result. Errors go
		/// through the overridable ProcessStoreObjectError.
		/// </summary>
		public RESULT_STATE ExecuteRequest(string StoreProcedure, SqlParameter[] parameters)
		{
			RESULT_STATE myResult;
			try
			{
				_MicroCore.DBEngineMod.ExecuteNonQuery(StoreProcedure, CommandType.StoredProcedure, StoreProcedure, parameters);
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				myResult = ProcessStoreObjectError(e);
			}
			return myResult;
		}

		/// <summary>
		/// Builds one parameter per mapped column, named '@' plus the column Name. Each value is
		/// read by reflection from a public instance field of inpObjectData.Attributes whose name
		/// matches columns[i].Property, ignoring case; only fields are found, not properties.
		/// Returns FINISHED when every column matched and SQL_MISSINGATTRIBUTE otherwise.
		/// </summary>
		protected RESULT_STATE CreateSqlParams(BaseData inpObjectData, List<MappedColumn> columns, 
			bool isProtected, bool encrypt, string keyName, out SqlParameter[] Parameters)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			// Two extra slots hold the encryption flag and key name when isProtected is set: 5
			// columns give 7 parameters, with the flag at index 5 and the key name at index 6.
			int paramsCount = columns.Count;
			if (isProtected)
				paramsCount += 2;
			Parameters = new SqlParameter[paramsCount];

			Type tp = inpObjectData.Attributes.GetType();
			System.Reflection.FieldInfo fi = null;
			// dbType is reused across iterations, but it is applied only when SetSqlValue returned
			// DBNull, and every such branch sets it, so a stale type never reaches a later
			// parameter.
			System.Data.DbType dbType = DbType.String;
			for (int i = 0; i < columns.Count; i++)
			{
				fi = tp.GetField(columns[i].Property, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
				if (fi != null)
				{
					object value = fi.GetValue(inpObjectData.Attributes);
					value = SetSqlValue(value, ref dbType);
					Parameters[i] = new SqlParameter("@" + columns[i].Name, value);
					// A DBNull value gives the provider no type to infer, so the type chosen by
					// SetSqlValue is set explicitly.
					if (value == DBNull.Value)
						Parameters[i].DbType = dbType;
					// NText is set after the null typing, so it wins for columns flagged IsNText
					// even when the value is null.
					if(columns[i].IsNText)
						Parameters[i].SqlDbType = System.Data.SqlDbType.NText;
				}
				else
				{
					// Stops at the first unmatched field, leaving this slot and all later column
					// slots null. The protected parameters below are still filled.
					myResult = RESULT_STATE.SQL_MISSINGATTRIBUTE;
					break;
				}
			}

			if (isProtected)
			{
				Parameters[columns.Count] = new SqlParameter("bitEncryptData", encrypt);
				Parameters[columns.Count + 1] = new SqlParameter("strKeyName", keyName);
			}

			// INITIALIZED at this point means no column was missing.
			if (myResult == RESULT_STATE.INITIALIZED)
				myResult = RESULT_STATE.FINISHED;
			return myResult;
		}

		/// <summary>
		/// Turns the in-memory 'no value' sentinels into DBNull.Value and reports the matching
		/// DbType. The sentinels are Int32.MinValue for int and also for double and long, zero for
		/// short, the empty string, and DBEngine.DATETIME_NULL_VALUE for DateTime. Any other value,
		/// including an int of 0, passes through unchanged. For example, a long of -2147483648
		/// becomes DBNull typed Int64, while long.MinValue is sent as is.
		/// </summary>
		private object SetSqlValue(object Value, ref DbType type)
		{
			if (Value is int	&& (int)Value == Int32.MinValue)
			{
				type = DbType.Int32;
				return DBNull.Value;
			}
			else if (Value is double && (double)Value == Int32.MinValue)
			{
				type = DbType.Double;
				return DBNull.Value;
			}
			else if (Value is short	&& (short)Value == 0)
			{
				// A short of 0 counts as no value, so zero itself cannot be written through this
				// path.
				type = DbType.Int16;
				return DBNull.Value;
			}
			else if (Value is string && (string)Value == string.Empty)
			{
				type = DbType.String;
				return DBNull.Value;
			}
			else if (Value is DateTime && (DateTime)Value == DBEngine.DATETIME_NULL_VALUE)
			{
				type = DbType.DateTime;
				return DBNull.Value;
			}
			else if (Value is long && (long)Value == Int32.MinValue)
			{
				type = DbType.Int64;
				return DBNull.Value;
			}
			else
				return Value;
		}


		#region Delete
		//ret RESULT_STATE.SQL_QUERY_ERROR, RESULT_STATE.FINISHED
		public RESULT_STATE DeleteObjectRequest(int inpPrimaryKey, bool inpForceDelete, string ProcedureName, string PrimaryKey)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = null;
			// The status from CreateDeleteParams is ignored because that method always reports
			// FINISHED.
			CreateDeleteParams(ref myParams, inpPrimaryKey, inpForceDelete, PrimaryKey);

			try
			{
				_MicroCore.DBEngineMod.ExecuteNonQuery(ProcedureName, CommandType.StoredProcedure, ProcedureName, myParams);
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return myResult;
		}

		/// <summary>
		/// Async twin of the Int32 delete, with the same parameters and error handling.
		/// </summary>
		public async Task<RESULT_STATE> DeleteObjectRequestAsync(int inpPrimaryKey, bool inpForceDelete, string ProcedureName, string PrimaryKey)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = null;
			CreateDeleteParams(ref myParams, inpPrimaryKey, inpForceDelete, PrimaryKey);

			try
			{
				await _MicroCore.DBEngineMod.ExecuteNonQueryAsync(ProcedureName, CommandType.StoredProcedure, ProcedureName, myParams);
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return myResult;
		}

		//ret RESULT_STATE.SQL_QUERY_ERROR, RESULT_STATE.FINISHED
		public RESULT_STATE DeleteObjectRequest(long inpPrimaryKey, bool inpForceDelete, string ProcedureName, string PrimaryKey)
		{
			// Int64 key variant. CreateDeleteParams types the key as BigInt.
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = null;
			CreateDeleteParams(ref myParams, inpPrimaryKey, inpForceDelete, PrimaryKey);

			try
			{
				_MicroCore.DBEngineMod.ExecuteNonQuery(ProcedureName, CommandType.StoredProcedure, ProcedureName, myParams);
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return myResult;
		}

		public async Task<RESULT_STATE> DeleteObjectRequestAsync(long inpPrimaryKey, bool inpForceDelete, string ProcedureName, string PrimaryKey)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = null;
			CreateDeleteParams(ref myParams, inpPrimaryKey, inpForceDelete, PrimaryKey);

			try
			{
				await _MicroCore.DBEngineMod.ExecuteNonQueryAsync(ProcedureName, CommandType.StoredProcedure, ProcedureName, myParams);
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(ProcedureName + ": " + e.Message, e);
				myError.ProcedureName = ProcedureName;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return myResult;
		}

		private RESULT_STATE CreateDeleteParams(ref SqlParameter[] myParams, int inpKeyID, bool inpForceDelete, string PrimaryKey)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;
			
			myParams = new SqlParameter[2];
			myParams[0] = new SqlParameter(PrimaryKey, SqlDbType.Int);
			myParams[0].Value = inpKeyID;

			myParams[1] = new SqlParameter("@bitforceDelete", SqlDbType.Bit);
			myParams[1].Value = inpForceDelete;
			
			myResult = RESULT_STATE.FINISHED;
			return myResult;
		}

		/// <summary>
		/// Same two-parameter layout, with the key typed BigInt.
		/// </summary>
		private RESULT_STATE CreateDeleteParams(ref SqlParameter[] myParams, long inpKeyID, bool inpForceDelete, string PrimaryKey)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			myParams = new SqlParameter[2];
			myParams[0] = new SqlParameter(PrimaryKey, SqlDbType.BigInt);
			myParams[0].Value = inpKeyID;

			myParams[1] = new SqlParameter("@bitforceDelete", SqlDbType.Bit);
			myParams[1].Value = inpForceDelete;

			myResult = RESULT_STATE.FINISHED;
			return myResult;
		}
		#endregion

		/// <summary>
		/// Shortcut that reads the whole result with EnumProcedureType.ReadAll.
		/// </summary>
		public RESULT_STATE ExecuteQuery(SqlProcedure Procedure, ref DataList List)
		{
			return ExecuteQuery(Procedure, EnumProcedureType.ReadAll, ref List);
		}

		public async Task<ResultStateWithDataList> ExecuteQueryAsync(SqlProcedure Procedure, DataList List)
		{
			return await ExecuteQueryAsync(Procedure, EnumProcedureType.ReadAll, List);
		}

		/// <summary>
		/// Vrati SqlProcedurou (pres Procedure) list objektu BaseData
		/// content=QueryConfig.Attributes
		/// </summary>
		public RESULT_STATE ExecuteQuery(SqlProcedure Procedure, EnumProcedureType reqProcType, ref DataList List)
		{
			// Reads every row of the query that Procedure generates into List, replacing its
			// contents. The command text, command type and parameters all come from ToSql; the
			// procType it reports back is not used here.
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			CommandType cType;
			EnumProcedureType procType;
			SqlParameter[] myParams;

			SqlDataReader locReader = null;
			Stopwatch sw = Stopwatch.StartNew();

			// ToSql runs outside the try, so an exception from query generation reaches the caller
			// instead of becoming SQL_QUERY_ERROR.
			string query = Procedure.ToSql(reqProcType, out cType, out myParams, out procType);
			try
			{
				List.Clear();
				// UsedQuery is prefixed with a SQL line comment naming the query: a query named
				// Orders is stored as '--Orders', a newline, and then the query text.
				List.UsedQuery = "--"+Procedure.QueryConfig.Name+"\n"+query;

				locReader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(Procedure.QueryConfig.Name, 
					cType, query, myParams);

				sw.Stop();
				if (sw.ElapsedMilliseconds > 100)
				{
				}

				// An existing mapping on the list is kept. Only an empty one is replaced through
				// CreateColumnMapping, keyed by the lower-cased query name and the column count.
				Dictionary<string, int> clNameId = List.ColumnMapping;
				if (List.ColumnMapping.Count == 0)
					CreateColumnMapping(locReader, ref clNameId, Procedure.QueryConfig.Name.ToLower());
				List.ColumnMapping = clNameId;

				// Each row becomes its own BaseData through AssignObjectSQLData, and rows are
				// appended in reader order.
				while (locReader.Read())
				{
					BaseData tempData = null;
					AssignObjectSQLData(ref tempData, locReader);
					List.Add(tempData);
				}
				// Marks that List holds the full result rather than a page.
				List.ReadAll = true;
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure.QueryConfig.Name + ": " + e.Message, e);
				myError.ProcedureName = Procedure.QueryConfig.Name;

				// chyba nastala v DAL, je zalogovana
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		/// <summary>
		/// Async twin of ExecuteQuery. It returns the list with its status and a Count taken from
		/// List.Count.
		/// </summary>
		public async Task<ResultStateWithDataList> ExecuteQueryAsync(SqlProcedure Procedure, EnumProcedureType reqProcType, DataList List)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;

			CommandType cType;
			EnumProcedureType procType;
			SqlParameter[] myParams;

			SqlDataReader locReader = null;
			Stopwatch sw = Stopwatch.StartNew();

			string query = Procedure.ToSql(reqProcType, out cType, out myParams, out procType);
			try
			{
				List.Clear();
				List.UsedQuery = "--" + Procedure.QueryConfig.Name + "\n" + query;

				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(
					Procedure.QueryConfig.Name, cType, query, myParams);

				sw.Stop();
				if (sw.ElapsedMilliseconds > 100)
				{
				}

				Dictionary<string, int> clNameId = List.ColumnMapping;
				if (List.ColumnMapping.Count == 0)
					CreateColumnMapping(locReader, ref clNameId, Procedure.QueryConfig.Name.ToLower());
				List.ColumnMapping = clNameId;

				while (await locReader.ReadAsync())
				{
					BaseData tempData = null;
					AssignObjectSQLData(ref tempData, locReader);
					List.Add(tempData);
				}
				List.ReadAll = true;
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(
					Procedure.QueryConfig.Name + ": " + e.Message, e);
				myError.ProcedureName = Procedure.QueryConfig.Name;

				// chyba nastala v BLL, je zalogovana
				_MicroCore.WriteError(myError);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
				}
			}
			return new ResultStateWithDataList(result, List);
		}

		/// <summary>
		/// jiz nevrati _IDLanguage hodnoty ; vrati pouze hlavni entitu ; proto musime vracet variantu bez jazyku
		/// </summary>
		/// <param name="Procedure"></param>
		/// <param name="List"></param>
		/// <returns></returns>
		public RESULT_STATE ReadCollectionCount(SqlProcedure Procedure, ref DataList List, ref int Count, int MaxCount, int MinCountForCountMethod, bool CountMethodDisabled)
		{
			// Plain overload that reads full data and discards the selected field values.
			object[] selectedFieldValues;
			return ReadCollectionCount(Procedure, false, ref List, ref Count, MaxCount, MinCountForCountMethod, CountMethodDisabled, out selectedFieldValues);
		}                        

		/// <summary>
		/// Chooses how to learn the size of a collection. Random-order queries read the rows
		/// themselves. If the procedure supports a count query and neither CountMethodDisabled nor
		/// a small MaxCount rules it out, only the count is fetched and List gets that many null
		/// placeholders. Otherwise the rows are read up to MaxCount. In both reading branches Count
		/// is List.Count after the read.
		/// </summary>
		public RESULT_STATE ReadCollectionCount(SqlProcedure Procedure, bool shortDataRequired, ref DataList List, ref int Count, int MaxCount, int MinCountForCountMethod, bool CountMethodDisabled, out object[] selectedFieldValues)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			selectedFieldValues = null;
			// Random reads go through the ReadRnd path with page 0 and size 0, which GetListIndex
			// maps to plain row positions.
			if (Procedure.IsSupportedRndMethod())
			{
				string usedQuery;
				result = ReadCollectionDataRequest(Procedure, shortDataRequired, List, 0, 0, MaxCount, true, out usedQuery);
				List.UsedQuery = usedQuery;
				Count = List.Count;
			}
			else if (Procedure.IsSupportedCountMethod() && !CountMethodDisabled)
			{
				// The count query is used when there is no cap or when the cap is at least
				// MinCountForCountMethod. With MinCountForCountMethod 100, a MaxCount of 50 reads
				// the rows directly, while a MaxCount of 0 or 200 runs the count query.
				if (MaxCount <= 0 || !(MaxCount < MinCountForCountMethod))
				{
					CommandType cType;
					EnumProcedureType procType;
					SqlParameter[] myParams;

					string query = Procedure.ToSql(EnumProcedureType.Count, out cType, out myParams, out procType);
					List.UsedQuery = query;

					try
					{
						object countValue = null;
						// Without selected fields, the scalar result is the count. With them, the
						// query is read as a text command instead, so the columns after the count
						// can be returned too.
						if (!Procedure.SelectedFieldsForCount)
							countValue = _MicroCore.DBEngineMod.ExecuteScalar(Procedure.QueryConfig.Name,
								cType, query, myParams);
						else
						{
							using (SqlDataReader sReader = _MicroCore.DBEngineMod.ExecuteReader(CommandType.Text, query, myParams))
							{
								// If the count query returns no row, an EMicroSqlError is thrown
								// here and handled by the catch below, giving SQL_QUERY_ERROR.
								if (sReader.Read())
								{
									countValue = sReader.GetValue(0);
									// A row of 4 columns gives 3 selected values, taken from
									// columns 1 to 3.
									selectedFieldValues = new object[sReader.FieldCount - 1]; //prvni hodnota je count
									for (int i = 1; i < sReader.FieldCount; i++)
									{
										selectedFieldValues[i - 1] = sReader.GetValue(i);
									}
								}
								else
									throw new EMicroSqlError("Count query returns no rows", null);
							}
						}

						// Vyber a uklada se pocet zaznamu do Count 
						if (countValue != null)
							Count = Convert.ToInt32(countValue);

						// A null scalar leaves Count at the caller's value. The cap then applies:
						// a count of 250 with MaxCount 100 yields 100, and a MaxCount of 0 means
						// no cap.
						if (MaxCount > 0 && Count > MaxCount)
							Count = MaxCount;

						//prasarna; ale vztahuje se na casteni WebClient.CollectionController.EAccUpdated TransformData; od vsude jinde to vraci pages
						BaseData[] data = new BaseData[Count];
						// Appends Count null entries without clearing List, so existing entries
						// stay. Later page reads fill these slots by absolute index through
						// GetListIndex.
						List.AddRange(data);

						result = RESULT_STATE.FINISHED;
					}
					catch (Exception e)
					{
						EMicroSqlError myError = new EMicroSqlError(Procedure.QueryConfig.Name + ": " + e.Message, e);
						// The query, command type and parameters are attached to the logged error
						// for diagnosis.
						myError.Data.Add("query", query);
						myError.Data.Add("cType", cType);
						myError.Data.Add("myParams", myParams);

						myError.ProcedureName = Procedure.QueryConfig.Name;
						_MicroCore.WriteError(myError);
						result = RESULT_STATE.SQL_QUERY_ERROR;
					}
				}
				else
				{
					string usedQuery;
					result = ReadCollectionDataRequest(Procedure, shortDataRequired, List, 0, 0, MaxCount, out usedQuery);
					List.UsedQuery = usedQuery;
					Count = List.Count;
				}
			}
			else
			{
				string usedQuery;
				result = ReadCollectionDataRequest(Procedure, shortDataRequired, List, 0, 0, MaxCount, out usedQuery);
				List.UsedQuery = usedQuery;
				Count = List.Count;
			}
			return result;
		}

		/// <summary>
		/// Async version of ReadCollectionCount with the same branch rules. Count is passed by
		/// value and handed back in the result, and no selected field values are produced.
		/// </summary>
		public async Task<ResultStateWithDataList> ReadCollectionCountAsync (
			SqlProcedure Procedure, bool shortDataRequired, DataList List, int Count, int MaxCount, int MinCountForCountMethod, bool CountMethodDisabled)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			if (Procedure.IsSupportedRndMethod())
			{
				ResultStateQuery resultState = await ReadCollectionDataRequestAsync(Procedure, shortDataRequired, List, 0, 0, MaxCount, true);
				result = resultState.State;
				List.UsedQuery = resultState.Query;
				Count = List.Count;
			}
			else if (Procedure.IsSupportedCountMethod() && !CountMethodDisabled)
			{
				if (MaxCount <= 0 || !(MaxCount < MinCountForCountMethod))
				{
					CommandType cType;
					EnumProcedureType procType;
					SqlParameter[] myParams;

					string query = Procedure.ToSql(EnumProcedureType.Count, out cType, out myParams, out procType);
					List.UsedQuery = query;

					try
					{
						// the count is the first column, also when selected fields follow it
						object countValue = await _MicroCore.DBEngineMod.ExecuteScalarAsync(Procedure.QueryConfig.Name,
							cType, query, myParams);

						// Vyber a uklada se pocet zaznamu do Count 
						if (countValue != null)
							Count = Convert.ToInt32(countValue);

						if (MaxCount > 0 && Count > MaxCount)
							Count = MaxCount;

						//prasarna; ale vztahuje se na casteni WebClient.CollectionController.EAccUpdated TransformData; od vsude jinde to vraci pages
						BaseData[] data = new BaseData[Count];
						List.AddRange(data);

						result = RESULT_STATE.FINISHED;
					}
					catch (Exception e)
					{
						EMicroSqlError myError = new EMicroSqlError(Procedure.QueryConfig.Name + ": " + e.Message, e);
						myError.Data.Add("query", query);
						myError.Data.Add("cType", cType);
						myError.Data.Add("myParams", myParams);

						myError.ProcedureName = Procedure.QueryConfig.Name;
						_MicroCore.WriteError(myError);
						result = RESULT_STATE.SQL_QUERY_ERROR;
					}
				}
				else
				{
					ResultStateQuery resultState = await ReadCollectionDataRequestAsync(Procedure, shortDataRequired, List, 0, 0, MaxCount, false);
					result = resultState.State;
					List.UsedQuery = resultState.Query;
					Count = List.Count;
				}
			}
			else
			{
				ResultStateQuery resultState = await ReadCollectionDataRequestAsync(Procedure, shortDataRequired, List, 0, 0, MaxCount, false);
				result = resultState.State;
				List.UsedQuery = resultState.Query;
				Count = List.Count;
			}
			// Count may differ from List.Count here, for example after the cap or when List
			// already held entries.
			return new ResultStateWithDataList(result, List, Count);
		}

		/// <summary>
		/// Loads ExtID by Label attribute from specified table. 
		/// Must have lang table name with '_T' suffix.
		/// </summary>
		/// <param name="Column">Requered Column</param>
		/// <param name="Table">from defaultLang table</param>
		/// <param name="dict">Returned Dictionary</param>
		/// <returns></returns>
		public RESULT_STATE LoadExtIDByProp(string Column, string query, int langid, out StringDictionary dict)
		{
			// Builds a lookup from the formatted value in column 1 to the string in column 0 for
			// the given column and language. Rows with a null in column 1 are skipped.
			dict = new StringDictionary();

			try
			{
				SqlParameter[] myParams = new SqlParameter[2];

				myParams[0] = new SqlParameter("@Column", Column);
				myParams[1] = new SqlParameter("@LangID", langid);

				// The query argument is the stored procedure name, and @Column and @LangID are its
				// two parameters.
				SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(query,
				CommandType.StoredProcedure, query, myParams);

				try
				{
					while (reader.Read())
					{
						if (!reader.IsDBNull(1))
						{
							String propValue = Quaretix.ValleTra.Misc.Xml.XmlFormatter.Format(reader.GetValue(1));
							// StringDictionary stores keys in lower case, so values that differ
							// only in case collide. The first row wins, and later duplicates are
							// dropped instead of throwing.
							if (!dict.ContainsKey(propValue))
							{
								dict.Add(propValue, reader.GetString(0));
							}
						}
					}
				}
				finally
				{
					// The inner finally closes the reader on success and on failure. The outer
					// catch then logs the error and returns SQL_QUERY_ERROR, with dict holding any
					// rows already added.
					reader.Close();
				}
				return RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(query + ": " + e.Message, e);
				myError.ProcedureName = query;
				_MicroCore.WriteError(myError);

				return RESULT_STATE.SQL_QUERY_ERROR;
			}
		}

		/// <summary>
		/// Async version that returns the dictionary together with the status. On error the partly
		/// filled dictionary is still returned.
		/// </summary>
		public async Task<ResultStateStringDict> LoadExtIDByPropAsync
			(string Column, string query, int langid)
		{
			StringDictionary dict = new StringDictionary();

			try
			{
				SqlParameter[] myParams = new SqlParameter[2];

				myParams[0] = new SqlParameter("@Column", Column);
				myParams[1] = new SqlParameter("@LangID", langid);

				SqlDataReader reader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(
					CommandType.StoredProcedure, query, myParams);

				try
				{
					while (await reader.ReadAsync())
					{
						if (!await reader.IsDBNullAsync(1))
						{
							String propValue = Quaretix.ValleTra.Misc.Xml.XmlFormatter.Format(reader.GetValue(1));
							if (!dict.ContainsKey(propValue))
							{
								dict.Add(propValue, await reader.GetFieldValueAsync<string>(0));
							}
						}
					}
				}
				finally
				{
					reader.Close();
				}
				return new ResultStateStringDict(RESULT_STATE.FINISHED, dict);
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(query + ": " + e.Message, e);
				myError.ProcedureName = query;
				_MicroCore.WriteError(myError);

				return new ResultStateStringDict(RESULT_STATE.SQL_QUERY_ERROR, dict);
			}
		}

		/// <summary>
		/// Same lookup as LoadExtIDByProp, run against a fixed procedure that receives a table name
		/// instead of a language.
		/// </summary>
		public RESULT_STATE LoadExtIDByPropDefault(string Column, string Table, out StringDictionary dict)
		{
			dict = new StringDictionary();

			try
			{
				SqlParameter[] myParams = new SqlParameter[2];

				myParams[0] = new SqlParameter("@Column", Column);
				// The table name is wrapped in square brackets before it is sent, so Items becomes
				// [Items].
				myParams[1] = new SqlParameter("@Table", "[" + Table + "]");

				SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams("sp_read_extid_ByPropDef",
				CommandType.StoredProcedure, "sp_read_extid_ByPropDef", myParams);

				try
				{
					while (reader.Read())
					{
						if (!reader.IsDBNull(1))
						{
							String propValue = Quaretix.ValleTra.Misc.Xml.XmlFormatter.Format(reader.GetValue(1));
							if (!dict.ContainsKey(propValue))
							{
								dict.Add(propValue, reader.GetString(0));
							}
						}
					}
				}
				finally
				{
					reader.Close();
				}
				return RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError("sp_read_extid_ByPropDef: " + e.Message, e);
				myError.ProcedureName = "sp_read_extid_ByPropDef";
				_MicroCore.WriteError(myError);

				return RESULT_STATE.SQL_QUERY_ERROR;
			}
		}

		/// <summary>
		/// Async form of LoadExtIDByPropDefault.
		/// </summary>
		public async Task<ResultStateStringDict> LoadExtIDByPropDefaultAsync(string Column, string Table)
		{
			StringDictionary dict = new StringDictionary();

			try
			{
				SqlParameter[] myParams = new SqlParameter[2];

				myParams[0] = new SqlParameter("@Column", Column);
				myParams[1] = new SqlParameter("@Table", "[" + Table + "]");

				SqlDataReader reader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(
				CommandType.StoredProcedure, "sp_read_extid_ByPropDef", myParams);

				try
				{
					while (await reader.ReadAsync())
					{
						if (!await reader.IsDBNullAsync(1))
						{
							String propValue = Quaretix.ValleTra.Misc.Xml.XmlFormatter.Format(reader.GetValue(1));
							if (!dict.ContainsKey(propValue))
							{
								dict.Add(propValue, reader.GetString(0));
							}
						}
					}
				}
				finally
				{
					reader.Close();
				}
				return new ResultStateStringDict(RESULT_STATE.FINISHED, dict);
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError("sp_read_extid_ByPropDef: " + e.Message, e);
				myError.ProcedureName = "sp_read_extid_ByPropDef";
				_MicroCore.WriteError(myError);

				return new ResultStateStringDict(RESULT_STATE.SQL_QUERY_ERROR, dict);
			}
		}

		/// <summary>
		/// Resolves several external IDs to internal integer IDs in one call. Parameter i is named
		/// '@' plus pInfos[i] and carries ExtIDs[i], and the result column with the same name
		/// supplies idS[i]. Only the first row is read.
		/// </summary>
		public RESULT_STATE LoadPrimaryIDsFromExtID(string[] pInfos, string[] ExtIDs, string query, out Int32[] idS)
		{
			idS = new Int32[pInfos.Length];

			try
			{
				// ExtIDs must have at least as many entries as pInfos, since values are paired by
				// index.
				SqlParameter[] myParams = new SqlParameter[pInfos.Length];

				for (int i = 0; i < pInfos.Length; i++)
					myParams[i] = new SqlParameter("@" + pInfos[i], ExtIDs[i]);

				SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(query,
				CommandType.StoredProcedure, query, myParams);

				try
				{
					if (reader.Read())
					{
						int iCol;

						for (int i = 0; i < pInfos.Length; i++)
						{
							try
							{
								iCol = reader.GetOrdinal(pInfos[i]);
							}
							catch (IndexOutOfRangeException)
							{
								iCol = -1; // the column is not in the result
							}

							// A name absent from the result ends the method with DBITEMNOTEXISTS.
							// Entries already filled stay in idS, and the rest keep 0.
							if (iCol > -1)
							{
								// A database null is stored as Int32.MinValue, the same sentinel
								// that SetSqlValue turns back into DBNull when writing.
								if (reader.IsDBNull(iCol))
									idS[i] = Int32.MinValue;
								else
									idS[i] = reader.GetInt32(iCol);
							}
							else
								return RESULT_STATE.DBITEMNOTEXISTS;
						}
						return RESULT_STATE.FINISHED;
					}
					else
						return RESULT_STATE.DBITEMNOTEXISTS;
				}
				finally
				{
					// Closes the reader for every return inside the try, including the early ones.
					reader.Close();
				}
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(query + ": " + e.Message, e);
				myError.ProcedureName = query;
				_MicroCore.WriteError(myError);

				return RESULT_STATE.SQL_QUERY_ERROR;
			}
		}

		public RESULT_STATE ReadCollectionDataRequest(SqlProcedure Procedure, DataList List,
			int PageSize, int PageIndex, int MaxCount, out string usedQuery)
		{
			return ReadCollectionDataRequest(Procedure, false, List, PageSize, PageIndex, MaxCount, out usedQuery);
		}

		public async Task<ResultStateQuery> ReadCollectionDataRequestAsync (SqlProcedure Procedure, DataList List, int PageSize, int PageIndex, int MaxCount)
		{
			return await ReadCollectionDataRequestAsync(Procedure, false, List, PageSize, PageIndex, MaxCount, false);
		}

		public RESULT_STATE ReadCollectionDataRequest(SqlProcedure Procedure, bool shortDataRequired, 
			DataList List, int PageSize, int PageIndex, int MaxCount, out string usedQuery)
		{
			return ReadCollectionDataRequest(Procedure, shortDataRequired, List, PageSize, PageIndex, MaxCount, false, out usedQuery);
		}
		
		/// <summary>
		/// Reads a page, a random sample or the full result into List. ToSql may change procType
		/// through its out parameter, and the rest of the method follows the reported type. ReadAll
		/// clears List first, ReadPage places rows at absolute positions, and any other type places
		/// them at their row number.
		/// </summary>
		public RESULT_STATE ReadCollectionDataRequest(SqlProcedure Procedure, bool shortDataRequired,
			DataList List, int PageSize, int PageIndex, int MaxCount, bool Rnd, out string usedQuery)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			CommandType cType;
			SqlParameter[] myParams;
			EnumProcedureType procType = Rnd ? EnumProcedureType.ReadRnd : EnumProcedureType.ReadPage;

			string query = Procedure.ToSql(procType, shortDataRequired, out cType, out myParams, PageIndex, PageSize, out procType, MaxCount);
			usedQuery = query;
			// usedQuery is for display. For stored procedures the rendered parameters are appended
			// after the name; for text commands their rendering is put in front of the query.
			if (myParams != null)
			{
				if (cType == CommandType.StoredProcedure) usedQuery += " " + SqlProcedure.ParamsToString(myParams);
				else usedQuery = SqlProcedure.SetParamsToString(myParams) + usedQuery;
			}

			SqlDataReader locReader = null;
			try
			{
				Stopwatch sw = Stopwatch.StartNew();
				locReader = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(Procedure.QueryConfig.Name, 
					cType, query, myParams);
				
				sw.Stop();
				if (sw.ElapsedMilliseconds > 500)
				{
				}
                				
				int i = 0;
				int lIndex = 0;

				// Only a full read clears List. Page reads overwrite or extend existing entries,
				// such as the placeholders from the count path.
				if (procType == EnumProcedureType.ReadAll)
					List.Clear();

				// The mapping key includes the hash of the selected fields, so the same query with
				// a different field selection gets its own mapping even at the same column count.
				Dictionary<string, int> clNameId = List.ColumnMapping;
				if (List.ColumnMapping.Count == 0)
					CreateColumnMapping(locReader, ref clNameId, 
                        Procedure.QueryConfig.Name.ToLower(), Procedure.SelectedFields.GetHashKey());
				List.ColumnMapping = clNameId;

				// -1 marks data that does not depend on a language. Both the list and each row
				// receive the value.
				int idLanguage;
				if (Procedure.QueryConfig.IsLanguageDepend)
					idLanguage = Procedure.CurrentLanguageID;
				else
					idLanguage = -1;
				List.IDLanguage = idLanguage;

				while (locReader.Read())
				{
					// With PageIndex 3 and PageSize 20, the fifth row (i = 4) goes to index 44.
					// With PageIndex 0 and PageSize 0, as the count path passes, the index is just
					// i.
					lIndex = GetListIndex(procType == EnumProcedureType.ReadPage, PageIndex, i, PageSize);

					BaseData tempData = null;
					RESULT_STATE assignResult = AssignObjectSQLData(ref tempData, locReader);
					// Returning from inside the try still runs the finally, so the reader is
					// closed.
					if (assignResult == RESULT_STATE.SQL_QUERY_ERROR)
					{
						// plni se jen BaseData.Data, na sortedpropconfigu nezalezi - tato chyba nenastane
						return assignResult;
					}

					if (tempData != null)
					{
						tempData.IDLanguage = idLanguage;

						// A slot that already exists is replaced; otherwise the row is appended.
						// If the list is shorter than lIndex, the row lands at the end rather than
						// at lIndex, so page 3 read into an empty list starts at index 0.
						if (List.Count > lIndex)
							List[lIndex] = tempData;
						else
							List.Add(tempData);
					}

					i++;
				}
				// ReadAll is true only for a full read, so a page read resets it to false even if
				// the list was complete before.
				List.ReadAll = procType == EnumProcedureType.ReadAll;
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure.QueryConfig.Name + ": " + e.Message, e);
				myError.ProcedureName = Procedure.QueryConfig.Name;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
					locReader = null;
				}
			}
			return myResult;
		}

		/// <summary>
		/// Async twin of ReadCollectionDataRequest with the same index and clearing rules. It
		/// returns the status and the rendered query together.
		/// </summary>
		public async Task<ResultStateQuery> ReadCollectionDataRequestAsync (
			SqlProcedure Procedure, bool shortDataRequired, DataList List, int PageSize, int PageIndex, int MaxCount, bool Rnd)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			CommandType cType;
			SqlParameter[] myParams;
			EnumProcedureType procType = Rnd ? EnumProcedureType.ReadRnd : EnumProcedureType.ReadPage;

			string query = Procedure.ToSql(procType, shortDataRequired, out cType, out myParams, PageIndex, PageSize, out procType, MaxCount);
			string usedQuery = query;
			if (myParams != null)
			{
				if (cType == CommandType.StoredProcedure) usedQuery += " " + SqlProcedure.ParamsToString(myParams);
				else usedQuery = SqlProcedure.SetParamsToString(myParams) + usedQuery;
			}

			SqlDataReader locReader = null;
			try
			{
				Stopwatch sw = Stopwatch.StartNew();
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(Procedure.QueryConfig.Name,
					cType, query, myParams);

				sw.Stop();
				if (sw.ElapsedMilliseconds > 500)
				{
				}

				int i = 0;
				int lIndex = 0;

				if (procType == EnumProcedureType.ReadAll)
					List.Clear();

				Dictionary<string, int> clNameId = List.ColumnMapping;
				if (List.ColumnMapping.Count == 0)
					CreateColumnMapping(locReader, ref clNameId,
						Procedure.QueryConfig.Name.ToLower(), Procedure.SelectedFields.GetHashKey());
				List.ColumnMapping = clNameId;

				int idLanguage;
				if (Procedure.QueryConfig.IsLanguageDepend)
					idLanguage = Procedure.CurrentLanguageID;
				else
					idLanguage = -1;
				List.IDLanguage = idLanguage;

				while (locReader.Read())
				{
					lIndex = GetListIndex(procType == EnumProcedureType.ReadPage, PageIndex, i, PageSize);

					BaseData tempData = null;
					result = AssignObjectSQLData(ref tempData, locReader);
					if (result == RESULT_STATE.SQL_QUERY_ERROR)
					{
						// plni se jen BaseData.Data, na sortedpropconfigu nezalezi - tato chyba nenastane
						return new ResultStateQuery(result, usedQuery);
					}

					if (tempData != null)
					{
						tempData.IDLanguage = idLanguage;

						if (List.Count > lIndex)
							List[lIndex] = tempData;
						else
							List.Add(tempData);
					}

					i++;
				}
				List.ReadAll = procType == EnumProcedureType.ReadAll;
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure.QueryConfig.Name + ": " + e.Message, e);
				myError.ProcedureName = Procedure.QueryConfig.Name;
				_MicroCore.WriteError(myError);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
					locReader.Dispose();
				}
			}
			return new ResultStateQuery(result, usedQuery);
		}

		/// <summary>
		/// Overload without a field-selection hash.
		/// </summary>
		protected void CreateColumnMapping(SqlDataReader inReader, 
			ref Dictionary<string, int> colMapping, string ProcedureLabel)
		{
			CreateColumnMapping(inReader, ref colMapping, ProcedureLabel, null);
		}

		/// <summary>
		/// Finds or builds a map from lower-cased column name to column index for the reader's
		/// result shape. The map is cached on the MicroCore module under a key made of the
		/// lower-cased label, the field count and, if given, ':' plus the field hash; label
		/// 'sp_Orders' with 12 fields and no hash gives 'sp_orders12'. colMapping receives the
		/// cached dictionary instance itself, so a change to it is seen by every later reader with
		/// the same key.
		/// </summary>
		protected void CreateColumnMapping(SqlDataReader inReader,
			ref Dictionary<string, int> colMapping, string ProcedureLabel, string selFieldsHash)
		{                       
			bool columnmapping = false;
			string key = ProcedureLabel.ToLower() + inReader.FieldCount.ToString();
			if (selFieldsHash != null)
				key = key + ":" + selFieldsHash;

			if (_MicroCore.ColumnMapping.ContainsKey(key))
			{
				if (_MicroCore.ColumnMapping.TryGetValue(key, out colMapping))
				{
					// A cached entry that is null or empty is removed and rebuilt below instead of
					// being used.
					if (colMapping != null && colMapping.Count > 0)
						columnmapping = true;
					else
					{
						Dictionary<string, int> tempColMapping;
						_MicroCore.ColumnMapping.TryRemove(key, out tempColMapping);
					}
				}
			}
            
			if (!columnmapping)
			{
				 Dictionary<string, int> newColMapping = new Dictionary<string, int>();
				// index sloupce je zero-based
				// nevime, zda field neni primo alias atributu, general column mapping
				for (int i = 0; i < inReader.FieldCount; i++)
				{
					string colLabel = inReader.GetName(i).ToLower();
					// Duplicate column names keep the first index, so two columns named ID both
					// map to the earlier position.
					if (!newColMapping.ContainsKey(colLabel))
						newColMapping.Add(colLabel, i);
				}

				// AddOrUpdate stores the new map even if another caller added one for the same key
				// in the meantime, so the last writer's dictionary stays in the cache.
				_MicroCore.ColumnMapping.AddOrUpdate(key, newColMapping, (akey, existingValue) => newColMapping);
				colMapping = newColMapping;
			}
		}

		/// <summary>
		/// PageIndex is one-based, so page 1 starts at index 0. Non-page reads use the row number
		/// unchanged.
		/// </summary>
		private int GetListIndex(bool IsPageList, int PageIndex, int RecIndex, int PageSize)
		{
			if (IsPageList)
			{
				return (PageIndex - 1) * PageSize + RecIndex;
			}
			else
			{
				return RecIndex;
			}
		}

		/// <summary>
		/// Loads a map from the string in column 1 to the integer in column 0, using a procedure
		/// that takes no parameters.
		/// </summary>
		public RESULT_STATE LoadIDs(string Procedure, out Hashtable table)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[0];

			SqlDataReader locReader = null;
			table = new Hashtable();
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(Procedure, myParams);

				while (locReader.Read())
				{
					int Id;
					String type;

					Id = locReader.GetInt32(0);
					type = locReader.GetString(1);

					// Hashtable.Add throws on a duplicate key, so a repeated string in column 1
					// ends the load with SQL_QUERY_ERROR and leaves the rows added so far in
					// table.
					table.Add(type, Id);
				}
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure + ": " + e.Message, e);
				myError.ProcedureName = Procedure;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return myResult;
		}

		/// <summary>
		/// Async form of LoadIDs, using the same key and value columns.
		/// </summary>
		public async Task<ResultStateWithTable> LoadIDsAsync(string Procedure)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[0];

			SqlDataReader locReader = null;
			Hashtable table = new Hashtable();
			try
			{
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(Procedure, myParams);

				while (await locReader.ReadAsync())
				{
					int ID = await locReader.GetFieldValueAsync<int>(0);
					String extID = await locReader.GetFieldValueAsync<string>(1);

					table.Add(extID, ID);
				}
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure + ": " + e.Message, e);
				myError.ProcedureName = Procedure;
				 _MicroCore.WriteError(myError);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return new ResultStateWithTable(result, table);
		}

		public RESULT_STATE LoadISObjectIDs(string Procedure, int IDISObjectType, out Hashtable table)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[1];
			myParams[0] = new SqlParameter("@intIDISObjectType", IDISObjectType);

			SqlDataReader locReader = null;
			table = new Hashtable();
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(Procedure, myParams);

				while (locReader.Read())
				{
					int Id;
					string type;

					Id = locReader.GetInt32(0);
					type = locReader.GetString(1);

					table.Add(type, Id);
				}
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure + ": " + e.Message, e);
				myError.ProcedureName = Procedure;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return myResult;
		}

		public async Task<ResultStateWithTable> LoadISObjectIDsAsync(string Procedure, int IDISObjectType)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[1];
			myParams[0] = new SqlParameter("@intIDISObjectType", IDISObjectType);

			SqlDataReader locReader = null;
			Hashtable table = new Hashtable();
			try
			{
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(Procedure, myParams);

				while (await locReader.ReadAsync())
				{
					int ID = await locReader.GetFieldValueAsync<int>(0);
					String extID = await locReader.GetFieldValueAsync<string>(1);

					table.Add(extID, ID);
				}
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure + ": " + e.Message, e);
				myError.ProcedureName = Procedure;
				_MicroCore.WriteError(myError);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return new ResultStateWithTable(result, table);
		}

		/// <summary>
		/// Reverses the direction of LoadIDs: the integer in column 0 is the key and the string in
		/// column 1 is the value.
		/// </summary>
		public RESULT_STATE LoadExternalIDs(string Procedure, out Hashtable table)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[0];

			SqlDataReader locReader = null;
			table = new Hashtable();
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(Procedure, myParams);

				while (locReader.Read())
				{
					int Id;
					string extID;

					Id = locReader.GetInt32(0);
					extID = locReader.GetString(1);

					// A repeated ID makes Hashtable.Add throw, which turns the whole call into
					// SQL_QUERY_ERROR.
					table.Add(Id, extID);
				}
				myResult = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure + ": " + e.Message, e);
				myError.ProcedureName = Procedure;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return myResult;
		}

		/// <summary>
		/// Async form of LoadExternalIDs. Unlike the other loaders, it logs through
		/// WriteErrorAsync.
		/// </summary>
		public async Task<ResultStateWithTable> LoadExternalIDsAsync(string Procedure)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[0];

			SqlDataReader locReader = null;
			Hashtable table = new Hashtable();
			try
			{
				locReader = await _MicroCore.DBEngineMod.ExecuteReaderAsync(Procedure, myParams);

				while (await locReader.ReadAsync())
				{
					int ID = await locReader.GetFieldValueAsync<int>(0);
					String extID = await locReader.GetFieldValueAsync<string>(1);

					table.Add(ID, extID);
				}
				result = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(Procedure + ": " + e.Message, e);
				myError.ProcedureName = Procedure;
				await _MicroCore.WriteErrorAsync(myError);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return new ResultStateWithTable(result, table);
		}

		public RESULT_STATE GetExternalIDs(ref BaseData outData, string procedureName, int PrimaryKey)
		{
			RESULT_STATE myResult = RESULT_STATE.INITIALIZED;

			SqlParameter[] myParams = new SqlParameter[1];
			myParams[0] = new SqlParameter("@intRowID", PrimaryKey);

			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(procedureName, myParams);

				if (locReader.Read())
				{
					myResult = AssignObjectSQLData(ref outData, locReader);
					if (myResult == RESULT_STATE.FINISHED)
						CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, procedureName.ToLower());
				}
				else
					myResult = RESULT_STATE.DBITEMNOTEXISTS;
			}
			catch (Exception e)
			{
				EMicroSqlError myError = new EMicroSqlError(procedureName + ": " + e.Message, e);
				myError.ProcedureName = procedureName;
				_MicroCore.WriteError(myError);
				myResult = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null) locReader.Close();
			}
			return myResult;
		}

		/// <summary>
		/// Reference-counted open of a symmetric key protected by a certificate. The SQL runs only
		/// when this instance's counter for the name is zero, and every call that gets past the
		/// lock check increments the counter. Two nested OpenKey calls therefore issue one OPEN and
		/// leave the counter at 2.
		/// </summary>
		public void OpenKey(string keyName, string certName, string certPassword)
		{
			// For a name the module reports as locked, nothing is run or counted, and CloseKey
			// skips such names the same way.
			if (_MicroCore.IsLockedKey(keyName))
				return;
            
			if (!_keyCounters.IsOpened(keyName))
			{
				string sql = "OPEN SYMMETRIC KEY [<KEYNAME>] DECRYPTION BY CERTIFICATE [<CERTNAME>] WITH PASSWORD = '<CERTPASSWORD>'";
				// Key and certificate names go inside brackets, so each ']' is doubled to keep the
				// identifier closed: a]b becomes [a]]b]. Single quotes are removed from the
				// password before it replaces its placeholder.
				sql = sql.Replace("<KEYNAME>", keyName.Replace("]", "]]")).Replace("<CERTNAME>", certName.Replace("]", "]]"));

				// protoze je rucni napis hesla do SQL, je potreba ho pak SQL sity uvest do stavu ekvivalentniho souboru teto funkce
				// - jinak sql injection
				sql = sql.Replace("<CERTPASSWORD>", certPassword.Replace("'", ""));
				
				SqlParameter[] sprm = new SqlParameter[]
				{
					new SqlParameter("certPassword", certPassword)
				};
				
				_MicroCore.DBEngineMod.ExecuteNonQuery(CommandType.Text, sql, sprm);
			}

			// The counter is raised even when the key was already open, so each OpenKey needs a
			// matching CloseKey.
			_keyCounters.Open(keyName);
		}

		/// <summary>
		/// Opens the key through an asymmetric key. Unlike the certificate overload, it runs the
		/// OPEN statement on every call, not only the first, and it still increments the counter.
		/// </summary>
		public void OpenKey(string keyName)
		{
			if (_MicroCore.IsLockedKey(keyName))
				return;

			string sql = "OPEN SYMMETRIC KEY [<KEYNAME>] DECRYPTION BY ASYMMETRIC KEY [ShopAsymmetricKey]";
			sql = sql.Replace("<KEYNAME>", keyName.Replace("]", "]]"));

			_MicroCore.DBEngineMod.ExecuteNonQuery(CommandType.Text, sql);
			_keyCounters.Open(keyName);
		}

		public void CloseKey(string keyName)
		{
			if (_MicroCore.IsLockedKey(keyName))
				return;

			// GetCounter creates a zero counter for an unseen name; in that case nothing is closed
			// and the count stays at 0.
			KeyCounter kc = _keyCounters.GetCounter(keyName);
			try
			{
				// The CLOSE statement runs only for the last outstanding open. After two opens,
				// the first CloseKey only decrements and the second one closes the key.
				if (kc.Count == 1)
				{
					// A SqlException whose message mentions PersonalDataKey is swallowed. Any
					// other SQL error is rethrown to the caller after the finally below has
					// decremented the counter.
					try
					{
						string sql = "CLOSE SYMMETRIC KEY [<KEYNAME>]";
						sql = sql.Replace("<KEYNAME>", keyName.Replace("]", "]]"));

						_MicroCore.DBEngineMod.ExecuteNonQuery(CommandType.Text, sql);
					}
					catch (SqlException exception)
					{
						// Ocekava se pouze v tomto pripade
						if (!exception.Message.Contains("PersonalDataKey"))
							throw;
					}
				}
			}
			finally
			{
				// Decrements whether or not the CLOSE succeeded, so a failed close still releases
				// this instance's count.
				kc.Close();
			}
		}
	}
}
