/*
 * Answers whether an account may run a function class or use an IS object, returning a
 * RESULT_STATE and putting the answer in a ref parameter. Each public check first looks in
 * _MicroCore.CacheMod under a key built from the function-class, right-type or object ID plus the
 * account. Only on a miss does it call a stored procedure through DBEngineMod, then writes the
 * answer back to the cache with a time 30 minutes ahead. The execute checks cache bool values,
 * while the CheckRights family and CheckRightsToFunctionClass cache short 0/1 values, and each
 * side's type test treats the other's value as a miss. Exceptions from the database calls are
 * logged and reported as SQL_QUERY_ERROR.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Summary description for RightsCheckingModule.
	/// </summary>
	public class RightsCheckingModule : BaseModule
	{
		public RightsCheckingModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		/// <summary>
		/// Only a cached bool counts as a hit; anything else goes to the database path, which also
		/// fills the cache. outResult is written only on a hit or on a FINISHED database answer, so
		/// after an error it keeps the caller's value.
		/// </summary>
		public RESULT_STATE CheckRightsFunctionExecute(int inpAccountID, int inpFunctionClassID, ref bool outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			
			
			object oCacheFunctionRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionClassID.ToString().ToUpper(), inpAccountID, 0, 0, 0, 0);
			if(oCacheFunctionRight != null && oCacheFunctionRight is bool)
			{
				outResult = Convert.ToBoolean(oCacheFunctionRight);
				result = RESULT_STATE.FINISHED;
			}
			else
			{
				result = ExecRightsToFunctionExecute(inpAccountID, inpFunctionClassID, ref outResult);
			}
			return result;
		}
		
		public RESULT_STATE CheckRightsFunctionExecuteToISObject(int inpAccountID, int inpFunctionClassID, int inpIDISObject, ref bool outResult)
		{
			bool FuncRight = false, CacheFunction = false;
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
				
			// zjist se nemme cache pmo pkyna prv k objektu (2dl)
			object oCacheFunctionRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreISObjectRight + "_" + inpFunctionClassID.ToString().ToUpper(), inpIDISObject.ToString(), inpAccountID, 0, 0, 0, 0);
			if(oCacheFunctionRight != null && oCacheFunctionRight is bool)
			{
				outResult = Convert.ToBoolean(oCacheFunctionRight);
				result = RESULT_STATE.FINISHED;
			}
			else
			{
				// zjist se nemme cache prvo FC (2dl)
				oCacheFunctionRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionClassID.ToString().ToUpper(), inpAccountID, 0, 0, 0, 0);
				if(oCacheFunctionRight != null && oCacheFunctionRight is bool)
				{
					FuncRight = Convert.ToBoolean(oCacheFunctionRight);
					CacheFunction = true;
				}

				result = ExecRightsFunctionExecuteToISObject(inpAccountID, inpFunctionClassID, inpIDISObject, ref outResult, CacheFunction, FuncRight);
			}
			return result;
		}

		private RESULT_STATE ExecRightsFunctionExecuteToISObject(int inpAccountID, int inpFunctionID, int inpIDISObject, ref bool outResult, bool isFunctionCached, bool CacheFunctionValue)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			try
			{
				SqlParameter[] parameters = new SqlParameter[5];

				parameters[0] = new SqlParameter("@IDAccount", SqlDbType.Int);
				parameters[0].Value = inpAccountID;
				
				parameters[1] = new SqlParameter("@IDFunction", SqlDbType.Int);
				parameters[1].Value = inpFunctionID;

				parameters[2] = new SqlParameter("@IDISObject", SqlDbType.Int);
				parameters[2].Value = inpIDISObject;
				
				parameters[3] = new SqlParameter("@CacheFunctionRight", SqlDbType.Bit);
				if(isFunctionCached)
					parameters[3].Value = CacheFunctionValue;
				else
					parameters[3].Value = DBNull.Value;

				parameters[4] = new SqlParameter("@isExecute", SqlDbType.Int);
				parameters[4].Direction = ParameterDirection.Output;
				parameters[4].Value = outResult;

				_MicroCore.DBEngineMod.ExecuteNonQuery("spCheckRightsToISObject", CommandType.StoredProcedure, "spCheckRightsToISObject", parameters);
				
				if(parameters[4].Value == DBNull.Value)
				{
					result = GetDefaultFunctionRight(inpFunctionID, ref outResult);
				}
				else
				{
					// Convert.ToBoolean turns any nonzero int into true: an output of 1 gives true
					// and 0 gives false.
					outResult = Convert.ToBoolean(parameters[4].Value);
					result = RESULT_STATE.FINISHED;
				}

				// Only FINISHED answers are cached; an exception jumps past this line, so a failed
				// query is tried again on the next call.
				if(result == RESULT_STATE.FINISHED)
					_MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreISObjectRight + "_" + inpFunctionID.ToString().ToUpper(), inpIDISObject.ToString(), outResult, inpAccountID,  0, 0, 0, 0, 3, System.DateTime.Now.AddMinutes(30));
				
			}
			catch(Exception exc)
			{
				_MicroCore.WriteError(exc, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;

		}

		private RESULT_STATE ExecRightsToFunctionExecute(int inpAccountID, int inpFunctionID, ref bool outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			try
			{
				SqlParameter[] parameters = new SqlParameter[3];

				parameters[0] = new SqlParameter("@IDAccount", SqlDbType.Int);
				parameters[0].Value = inpAccountID;
				
				parameters[1] = new SqlParameter("@IDFunction", SqlDbType.Int);
				parameters[1].Value = inpFunctionID;

				parameters[2] = new SqlParameter("@isExecute", SqlDbType.Int);
				parameters[2].Direction = ParameterDirection.Output;
				parameters[2].Value = outResult;

				_MicroCore.DBEngineMod.ExecuteNonQuery("spCheckRightsToFunction", CommandType.StoredProcedure, "spCheckRightsToFunction", parameters);

				if(parameters[2].Value == DBNull.Value)
				{
					result = GetDefaultFunctionRight(inpFunctionID, ref outResult);
				}
				else
				{
					outResult = Convert.ToBoolean(parameters[2].Value);
					result = RESULT_STATE.FINISHED;
				}

				if(result == RESULT_STATE.FINISHED)
					_MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionID.ToString().ToUpper(), outResult, inpAccountID,  0, 0, 0, 0, 3, System.DateTime.Now.AddMinutes(30));
	
			}
			catch(Exception exc)
			{
				_MicroCore.WriteError(exc, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}

		/// <summary>
		/// Ignores the function-class ID and always answers false with FINISHED. As a result, a
		/// missing database verdict becomes a cached denial rather than an error.
		/// </summary>
		private RESULT_STATE GetDefaultFunctionRight(int inpFunctionClassID, ref bool outDefaultRight)
		{
			outDefaultRight = false;
			return RESULT_STATE.FINISHED;
		}
		
		/// <summary>
		/// First resolves the account that owns the session. If that read is not FINISHED, its
		/// state is returned and outResult is left untouched; otherwise the check runs with a
		/// default function value of 0.
		/// </summary>
		public RESULT_STATE CheckRights(int inpFunctionClassID, int inpISObjectID, short inpRightType, int inpSessionID, ref string outRefusalReason, ref short outResult)
		{
			int accountID = 0;
			RESULT_STATE result = RESULT_STATE.INITIALIZED;

			result = _MicroCore.Users.Logging.Session.ReadSessionOwnerAccountID(inpSessionID, ref accountID);
			if(result == RESULT_STATE.FINISHED)
			{
				int defFuncValue = 0;
				result = ExecCheckRights(accountID, inpISObjectID, inpRightType, inpFunctionClassID, defFuncValue, ref outResult);
			}
			return result;
		}

		/// <summary>
		/// Takes the account directly and runs the same check as the session overload, with a
		/// default function value of 0.
		/// </summary>
		public RESULT_STATE CheckRights(int inpAccountID, int inpFunctionClassID, int inpISObjectID, int inpRightType, ref short outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int defFuncValue = 0;
			result = ExecCheckRights(inpAccountID, inpISObjectID, inpRightType, inpFunctionClassID, defFuncValue, ref outResult);
			return result;
		}

		/// <summary>
		/// Used by CheckRightsToISObject. Its parameter order puts the function ID before the right
		/// type and outResult before the default value, unlike the overload with the same body
		/// further down.
		/// </summary>
		private RESULT_STATE ExecCheckRights(int inpAccountID, int inpIDISObject, int inpFunctionID, int inpRightType, ref short outResult, int inpDefFuncValue)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int locFunctionRight = 0;
			bool locCacheFuncRight = false;
			

			SqlDataReader locReader = null;

			// Procurement: Optimize functionality, by caching GetFunction results in transaction context
			object oCacheObjectRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreISObjectRight + "_" + inpRightType.ToString(), inpIDISObject.ToString(), inpAccountID, 0, 0, 0, 0);
			if(oCacheObjectRight != null && oCacheObjectRight is short)
			{
				outResult = Convert.ToInt16(oCacheObjectRight);
				result = RESULT_STATE.FINISHED;
			}
			else
			{
				oCacheObjectRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionID.ToString(), inpAccountID, 0, 0, 0, 0);
				if(oCacheObjectRight != null && oCacheObjectRight is short)
				{
					locFunctionRight = Convert.ToInt16(oCacheObjectRight);
					if(locFunctionRight == 1)
						locCacheFuncRight = true;
				}

				ExecRights(inpAccountID,
					inpIDISObject,
					inpRightType,
					inpFunctionID, 
					inpDefFuncValue,
					ref outResult, ref result, ref locFunctionRight, locCacheFuncRight, ref locReader);
			}
			return result;
		}


        /// <summary>
        /// Same effect as the int overload; the short right type widens to int for ExecCheckRights.
        /// </summary>
        public RESULT_STATE CheckRights(int inpAccountID, int inpFunctionClassID, int inpISObjectID, short inpRightType, ref string outRefusalReason, ref short outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int defFuncValue = 0;
			result = ExecCheckRights(inpAccountID, inpISObjectID, inpRightType, inpFunctionClassID, defFuncValue, ref outResult);
			return result;
		}
		
		private RESULT_STATE ExecCheckRights (int inpAccountID, int inpIDISObject, int inpRightType, int inpFunctionID,  int inpDefFuncValue, ref short outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int locFunctionRight = 0;
			bool locCacheFuncRight = false;
			

			SqlDataReader locReader = null;

			// Procurement: Optimize functionality, by caching GetFunction results in transaction context
			object oCacheObjectRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreISObjectRight + "_" + inpRightType.ToString(), inpIDISObject.ToString(), inpAccountID, 0, 0, 0, 0);
			if(oCacheObjectRight != null && oCacheObjectRight is short)
			{
				outResult = Convert.ToInt16(oCacheObjectRight);
				result = RESULT_STATE.FINISHED;
			}
			else
			{
				oCacheObjectRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionID.ToString(), inpAccountID, 0, 0, 0, 0);
				if(oCacheObjectRight != null && oCacheObjectRight is short)
				{
					locFunctionRight = Convert.ToInt16(oCacheObjectRight);
					if(locFunctionRight == 1)
						locCacheFuncRight = true;
				}

				ExecRights(inpAccountID,
					inpIDISObject,
					inpRightType,
					inpFunctionID, 
					inpDefFuncValue,
					ref outResult, ref result, ref locFunctionRight, locCacheFuncRight, ref locReader);
			}
			return result;
		}

		/// <summary>
		/// Checks rights on an object with no function class: function ID 0 and default value 0 go
		/// to the procedure, and the function-right cache is looked up under the key "0".
		/// </summary>
		public RESULT_STATE CheckRightsToISObject(int inpAccountID, int inpISObjectID, short inpRightType, ref string outRefusalReason, ref short outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;

			result = ExecCheckRights(inpAccountID, inpISObjectID, 0, inpRightType, ref outResult, 0);
			return result;
		}

		/// <summary>
		/// Runs sp_Check_Rights and reads only the first row. Column 1 (Int32) is the function
		/// right and column 0 (Int16) the object right, and each becomes 1 when it equals 1 and 0
		/// otherwise, so 2 becomes 0. Both go back through ref parameters and are cached as shorts.
		/// The reader is closed in finally, including on error.
		/// </summary>
		private RESULT_STATE ExecRights(
			int inpAccountID, 
			int inpIDISObject, 
			int inpRightType, 
			int inpFunctionID, 
			int inpDefFuncValue, 
			ref short outResult,
			ref RESULT_STATE result,
			ref int locFunctionRight,
			bool locCacheFuncRight,
			ref SqlDataReader locReader)
		{
			try
			{
				SqlParameter[] parameters = new SqlParameter[6];
				parameters[0] = new SqlParameter("@IDAccount", SqlDbType.Int);
				parameters[0].Value = inpAccountID;

				parameters[1] = new SqlParameter("@IDISObject", SqlDbType.Int);
				parameters[1].Value = inpIDISObject;
				
				parameters[2] = new SqlParameter("@RightType", SqlDbType.Int);
				parameters[2].Value = inpRightType;
				
				parameters[3] = new SqlParameter("@IDFunction", SqlDbType.Int);
				parameters[3].Value = inpFunctionID;

				parameters[4] = new SqlParameter("@DefFuncValue", SqlDbType.Int);
				parameters[4].Value = inpDefFuncValue;

				parameters[5] = new SqlParameter("@CacheFuncRight", SqlDbType.Bit);
				parameters[5].Value = locCacheFuncRight;

				locReader = _MicroCore.DBEngineMod.ExecuteReader("sp_Check_Rights", parameters);

				if(locReader.Read())
				{
					if(locReader.GetInt32(1) == 1)  // funkce
						locFunctionRight = 1;
					else
						locFunctionRight = 0;					
					
					if(locReader.GetInt16(0) == 1)
						outResult = 1;
					else
						outResult = 0;
					
					// pro FC a ob
					_MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionID.ToString(), Convert.ToInt16(locFunctionRight), inpAccountID,  0, 0, 0, 0, 2, System.DateTime.Now.AddMinutes(30));
					// The object verdict is cached under the same right-type key that
					// ExecCheckRights reads. The next check for this account, object and right
					// type is then answered from the cache.
					_MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreISObjectRight + "_" + inpRightType.ToString(), inpIDISObject.ToString(), outResult, inpAccountID,  0, 0, 0, 0, 2, System.DateTime.Now.AddMinutes(30));
					
					result = RESULT_STATE.FINISHED;
				}
			}
			catch(Exception exc)
			{
				_MicroCore.WriteError(exc, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
					locReader.Close();
			}

			return result;
		}

		public RESULT_STATE CheckRightsToFunctionClass(int inpAccountID, int inpFunctionClassID, ref string outRefusalReason, ref short outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			int stateCode = -1;

			object oCacheFunctionRight = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionClassID.ToString(), inpAccountID,  0, 0, 0, 0);
			if(oCacheFunctionRight != null && oCacheFunctionRight is short)
			{
				outResult = Convert.ToInt16(oCacheFunctionRight);
				result = RESULT_STATE.FINISHED;
			}
			else
			{
				try
				{
					SqlParameter[] parameters = new SqlParameter[3];

					parameters[0] = new SqlParameter("@IDAccount", SqlDbType.Int);
					parameters[0].Value = inpAccountID;
				
					parameters[1] = new SqlParameter("@IDFunction", SqlDbType.Int);
					parameters[1].Value = inpFunctionClassID;

					parameters[2] = new SqlParameter("@isExecute", SqlDbType.Int);
					parameters[2].Direction = ParameterDirection.Output;
					parameters[2].Value = stateCode;

					_MicroCore.DBEngineMod.ExecuteNonQuery("sp_Check_Rights_To_Execute_Function", CommandType.StoredProcedure, "sp_Check_Rights_To_Execute_Function", parameters);

					// Both null and DBNull are excluded before converting; either one leaves
					// stateCode at -1.
					if((parameters[2].Value != null) && (parameters[2].Value != DBNull.Value))
						stateCode = Convert.ToInt32(parameters[2].Value);

					if(stateCode == 1)
						outResult = 1;
					else
						outResult = 0;
				
					_MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreFunctionRight, inpFunctionClassID.ToString(), outResult, inpAccountID,  0, 0, 0, 0, 2, System.DateTime.Now.AddMinutes(30));

					result = RESULT_STATE.FINISHED;
				}
				catch(Exception exc)
				{
					_MicroCore.WriteError(exc, (int)TracePrior.TP_Normal);
					result = RESULT_STATE.SQL_QUERY_ERROR;
				}
			}
			return result;
		}
		private int CheckRightsToFunctionClassSupplyRT(ref short outRightType)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			return result;
		}

		private RESULT_STATE CheckRightsEvaluateResults(string inpRefusalReasonForFunctionClass, 
			string inpRefusalReasonForISObject,
			short inpResultForFunctionClass,
			short inpResultForISObject,
			ref string outRefusalReason, 
			ref short outResult)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			return result;
		}
		
		
		private int CheckAccountRight(int inpAccountID, int inpISObjectID, short inpRightType, ref short outResult)
		{
			RightsToISObject locRightsToISObject = new RightsToISObject();
			int locRightsHolderID = 0;
			int result = (int)RESULT_STATE.INITIALIZED;
			
			_MicroCore.Users.Rights.RightsHolder.ReadRightsHolderRightsToISObject(inpISObjectID, locRightsHolderID, ref locRightsToISObject);			
			EvaluateAccountRight(inpRightType, locRightsToISObject, ref outResult);

			return result;
		}


		
		private int EvaluateAccountRight(short inpRightType, RightsToISObject inpRightsToISObject, ref short outResult)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			
			return result;
		}

		private int CheckAccountGroupRight(int inpAccountID, int inpISObjectID, short inpRightType, ref short outResult)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			return result;
		}

		private int EvaluateAccountGroupRight(short inpRightType, RightsToISObject inpRightsToISObject, ref short outResult)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			
			return result;
		}

		private int CheckRoleRight(int inpAccountID, int inpISObjectID, short inpRightType, ref string outRefusalReason, ref short outResult)
		{
			int roleRightsHolderID = 0;
			int accountRoleID = 0;
			RightsToISObject locRightsToISObject = new RightsToISObject();
			int result = (int)RESULT_STATE.INITIALIZED;
			
			_MicroCore.Users.Accounts.Role.ReadRoleRightsHolderID(accountRoleID, ref roleRightsHolderID);
			_MicroCore.Users.Rights.RightsHolder.ReadRightsHolderRightsToISObject(inpISObjectID, roleRightsHolderID, ref locRightsToISObject);
			EvaluateRoleRight(inpRightType, locRightsToISObject, ref outRefusalReason, ref outResult);
			return result;
		}



		private int EvaluateRoleRight(short inpRightType, RightsToISObject inpRightsToISObject, ref string outRefusalReason, ref short outResult)
		{
			int result = (int)RESULT_STATE.INITIALIZED;			
			return result;
		}
		

	}
}
