/*
 * Creates rights holders and reads or changes the rights a holder has on IS objects, each through
 * a stored procedure call on _MicroCore.DBEngineMod that returns a RESULT_STATE and logs
 * exceptions through WriteError. Per-object rights are delegated to the RightsToISObject module
 * reached through _MicroCore.Users.Rights. Holder-wide reads reuse
 * RightsToISObjectModule.ReadRightsToISObject to turn each row into a RightsToISObject.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using System.Collections;

namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Summary description for RightsHolderModule.
	/// </summary>
	public class RightsHolderModule : BaseModule
	{
		public RightsHolderModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		/// <summary>
		/// inpRightsHolderData.RightsHolder must be set, for example by RightsHolderData(true). A
		/// null here throws to the caller, because it is dereferenced before any try block.
		/// </summary>
		public RESULT_STATE StoreRightsHolderData(RightsHolderData inpRightsHolderData, ref int outRightsHolderID)
		{
			return StoreRightsHolder(inpRightsHolderData.RightsHolder, ref outRightsHolderID);
		}

		private RESULT_STATE StoreRightsHolder(RightsHolderAttributes inpRightsHolder, ref int outRightsHolderID)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] parameters = new SqlParameter[1];
			parameters[0] = new SqlParameter("@intHolderType", SqlDbType.Int);
			parameters[0].Value = (int)inpRightsHolder.HolderType;
			try
			{
				// The scalar returned by sp_create_RightsHolder is the new holder ID.
				outRightsHolderID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_RightsHolder", parameters));
				result = RESULT_STATE.FINISHED;
			}
			catch(Exception exc)
			{
				_MicroCore.WriteError(exc, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
				// Unlike the other failure paths here, this one also rolls back the current
				// DBEngineMod transaction.
				_MicroCore.DBEngineMod.RollbackTransaction();
			}
			return result;
		}

		private RESULT_STATE UpdateRightsHolder(RightsHolderAttributes inpRightsHolder)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			
			SqlParameter[] parameters = new SqlParameter[1];
			parameters[0] = new SqlParameter("@intHolderType", SqlDbType.Int);
			parameters[0].Value = (int)inpRightsHolder.HolderType;
			try
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_RightsHolder", parameters);	
				result = RESULT_STATE.FINISHED;
			}
			catch(Exception exc)
			{
				_MicroCore.WriteError(exc, (int)TracePrior.TP_Normal);				
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			return result;
		}
		
		/// <summary>
		/// Thin pass-throughs to the RightsToISObject module; the int result is that module's
		/// RESULT_STATE value.
		/// </summary>
		public int AddRightsToISObjectToRightsHolder(int inpISObjectID, int inpRightsHolderID, RightsToISObject inpRightsToISObject, ref int outRightsToISObjectID)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			result = _MicroCore.Users.Rights.RightsToISObject.StoreRightsToISObject(inpISObjectID, inpRightsHolderID, inpRightsToISObject, ref outRightsToISObjectID);
			return result;
		}

		public int ReadRightsHolderRightsToISObject(int inpISObjectID, int inpRightsHolderID, ref RightsToISObject outRightsToISObject)
		{
		    int result = (int)RESULT_STATE.INITIALIZED;
			result = _MicroCore.Users.Rights.RightsToISObject.GetRightsToISObject(inpISObjectID, inpRightsHolderID, ref outRightsToISObject);
 			return result;
		}
	
		public int UpdateRightsHolderRghtsToISObject(int inpISObjectID, int inpRightsHolderID, RightsToISObject inpRightsToISObject)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			result = _MicroCore.Users.Rights.RightsToISObject.UpdateRightsToISObject(inpISObjectID, inpRightsHolderID, inpRightsToISObject);

			return result;
		}

		private int SplitRightsHolderData(RightsHolderData inpRightsHolderData, ref RightsHolderAttributes outRightsHolder)
		{
			int result = (int)RESULT_STATE.INITIALIZED;
			
			return result;
		}

		/// <summary>
		/// Count only: the null list is never touched because readOnlyCount skips every Add, and
		/// the ordering is left empty.
		/// </summary>
		public RESULT_STATE ReadRightHolderCountRights(int IDUserAccount, int inpIDRightsHolder, ref int Count)
		{
			ArrayList list= null;
			return  ReadRightHolderRightsData(IDUserAccount, inpIDRightsHolder,ref list, string.Empty, ref Count,true);
		}
		public RESULT_STATE ReadRightHolderRights(int IDUserAccount, int inpIDRightsHolder, ref ArrayList locList , string OrderSql)
		{
            int count = 0;
			return  ReadRightHolderRightsData(IDUserAccount, inpIDRightsHolder,ref locList, OrderSql, ref count,false);
		}
		/// <summary>
		/// Streams sp_read_RightsHolderRights for the holder, counting every row and, unless
		/// readOnlyCount is set, appending each row as a RightsToISObject. outCount is zeroed only
		/// after the reader opens, so if ExecuteReader throws the caller's count is kept; with
		/// three rows it ends at 3. outList must be non-null when rows are collected.
		/// </summary>
		private RESULT_STATE ReadRightHolderRightsData(int IDUserAccount, int inpIDRightsHolder, ref ArrayList outList , string OrderSql ,ref int outCount, bool readOnlyCount )
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] parameters = new SqlParameter[2];
			parameters[0] = new SqlParameter("@IDRightsHolder", SqlDbType.Int);
			parameters[0].Value = inpIDRightsHolder;
			parameters[1] = new SqlParameter("@OrderSql", SqlDbType.NVarChar);
			parameters[1].Value = OrderSql;
			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_RightsHolderRights", parameters);
				outCount = 0;
				while (locReader.Read())
				{
					outCount++;
					if (!readOnlyCount)
						outList.Add(RightsToISObjectModule.ReadRightsToISObject(locReader));
				}
				result = RESULT_STATE.FINISHED;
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
	}
}
