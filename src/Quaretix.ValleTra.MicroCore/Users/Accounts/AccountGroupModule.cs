/*
 * Reads and stores account group records through stored procedures on the MicroCore database
 * engine. Each public Read method hands off to a private Get method. The Get method runs
 * sp_read_AccountGroup with the group ID and takes one column from the first row: the type from
 * column 1, the rights holder from column 2 and the price list from column 3. The int that comes
 * back is a RESULT_STATE code. It is FINISHED once the query has run, even when no row came back.
 * It is SQL_QUERY_ERROR after an exception, which is first written to the error log. The group
 * type used for discount supply is read from a global setting rather than from the group table.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;
	using Quaretix.ValleTra.Misc;
	using Quaretix.ValleTra.Misc.Logging;
	using Quaretix.ValleTra.MicroCore;
	using Quaretix.ValleTra.MicroCore.Bases;
	using Quaretix.ValleTra.MicroCore.Users.Rights;
	using Quaretix.ValleTra.MicroCore.Users.Logging;

	public partial class AccountGroupModule : BaseModule
	{
		/// <summary>
		/// Hands the MicroCore module to BaseModule; the methods below reach the database engine,
		/// logging and settings through _MicroCore.
		/// </summary>
		public AccountGroupModule(MicroCoreModule inMicroCoreModule):base(inMicroCoreModule)
		{
		}

		// =================================================================
		// read identificator of Rights Holder associated to specified Account Group
		//
		public int ReadAccountGroupRightsHolderID(int inpAccountGroupID, ref int outRightsHolderID)
		{
			// Both the result code and the ID come straight from GetAccountGroupRightsHolderID. If
			// the group has no row, outRightsHolderID keeps whatever value the caller passed in.
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			microCoreResult = GetAccountGroupRightsHolderID(inpAccountGroupID, ref outRightsHolderID);
			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets identificator of account group rights holder.
		/// </summary>
		/// <param name="inpAccountGroupID">account group identificator.</param>
		/// <param name="outRightsHolderID">rights holder identificator to output.</param>
		/// <returns>Result code.</returns>
		private int GetAccountGroupRightsHolderID(int inpAccountGroupID, ref int outRightsHolderID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
      // The group ID, sent as Int32, is the only parameter and selects the row that
      // sp_read_AccountGroup returns.
      SqlParameter[] sqlParameters = new SqlParameter[1];
			sqlParameters[0] = new SqlParameter("@ID_account_group", DbType.Int32);
			sqlParameters[0].Value = inpAccountGroupID;

			try
			{
				SqlDataReader sqlReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_AccountGroup", sqlParameters);
				// Only the first row is read. With no row, outRightsHolderID is not written and
				// the result is still FINISHED. A caller that presets the value to 0 can therefore
				// spot an unknown group ID by getting 0 back.
				if(sqlReader.Read())
					outRightsHolderID = sqlReader.GetInt32(2);
        // The reader is closed before FINISHED is set, so an exception thrown while closing also
        // lands in the catch block.
        sqlReader.Close();
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// Any exception from the call, the read or the column cast is handled the same
				// way: its source and message are written to the error log file and it becomes
				// SQL_QUERY_ERROR. Nothing is rethrown.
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

		// =================================================================
		// reads identificator of first Account Group in specified list of Account Groups
		// which has specified type
		//
		public int ReadAccountGroupIDByTypeFromList(ArrayList inpAccountGroupIDList, short inpRequestedAccountGroupType, ref int outAccountGroupID)
		{
			// Holds the type of the group read most recently; it starts at 0.
			short accountGroupType = 0;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			do
			{
				// Each pass takes the next group ID from the list through the shared list helper,
				// which writes it into outAccountGroupID.
				_MicroCore.Bases.List.ListRead(inpAccountGroupIDList, ref outAccountGroupID);

				// A 0 ID ends the search. outAccountGroupID is then 0, and the returned code is
				// the one from the last type read, or INITIALIZED if no ID was read at all.
				if(outAccountGroupID == 0)
				{
					break;
				}

				// Each candidate costs one sp_read_AccountGroup call, and its result code replaces
				// the previous one.
				microCoreResult = this.ReadAccountGroupType(outAccountGroupID, ref accountGroupType);

				// The first group whose type equals the requested type ends the loop, with its ID
				// left in outAccountGroupID. For example, IDs 5, 8 and 9 with types 1, 2 and 2 and
				// a requested type of 2 stop at 8.
				if(accountGroupType == inpRequestedAccountGroupType)
				{
					break;
				}
			} while(outAccountGroupID != 0);

			return microCoreResult;
		}

		// =================================================================
		// Read meta element "AccountGroup":
		// 1. read priceListID
		//
		// input:
		// = Account Group Identificator
		//
		// output:
		// = Identificator of Price List assigned to specified Account Group
		//
		public int ReadAccountGroupAssignedPriceList(int inpAccountGroupID, ref int outPriceListID)
		{
			// Hands off to GetAccountGroupAssignedPriceList and returns its code unchanged.
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			microCoreResult = GetAccountGroupAssignedPriceList(inpAccountGroupID, ref outPriceListID);
			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets identificator of price list assigned to account group.
		/// </summary>
		/// <param name="inpAccountGroupID">account group identificator.</param>
		/// <param name="outPriceListID">price list identificator to output.</param>
		/// <returns>Result code.</returns>
		private int GetAccountGroupAssignedPriceList(int inpAccountGroupID, ref int outPriceListID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// Makes the same single-parameter call to sp_read_AccountGroup as the rights holder
			// read; only the column index differs.
			SqlParameter[] sqlParameters = new SqlParameter[1];
			sqlParameters[0] = new SqlParameter("@ID_account_group", DbType.Int32);
			sqlParameters[0].Value = inpAccountGroupID;

			try
			{
				SqlDataReader sqlReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_AccountGroup", sqlParameters);
				// Column 3 of the first row holds the price list ID as Int32. With no row,
				// outPriceListID keeps its earlier value and FINISHED is still returned.
				if(sqlReader.Read())
					outPriceListID = sqlReader.GetInt32(3);
				sqlReader.Close();
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// Logged and reported the same way as in GetAccountGroupRightsHolderID.
				MessageLogRequest logRequest;
				logRequest = new MessageLogRequest();
				logRequest.Description = err.Source;
				logRequest.Message = err.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal;
				logRequest.LogFileID = LogFileIdentifier.LOGFILE_ERROR;
				logRequest.RequestType = LogRequestType.ERROR;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.SQL_QUERY_ERROR;
			}

			return microCoreResult;
		}

		// =================================================================
		private int StoreAccountGroup(AccountGroupAttributes inpAccountGroup, int inpISObjectID, int inpRightsHolderID, ref int outAccountGroupID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// Builds four parameters for sp_create_AccountGroup: the type and price list come from
			// inpAccountGroup, and the rights holder and IS object IDs are passed in separately.
			// Both of those IDs must therefore be obtained before this call.
			SqlParameter[] sqlParameters = new SqlParameter[4];
			sqlParameters[0] = new SqlParameter("@type", DbType.Int16);
			sqlParameters[0].Value = inpAccountGroup.Type;
			sqlParameters[1] = new SqlParameter("@ID_rights_holder", DbType.Int32);
			sqlParameters[1].Value = inpRightsHolderID;
			sqlParameters[2] = new SqlParameter("@ID_price_list", DbType.Int32);
			sqlParameters[2].Value = inpAccountGroup.IDPriceList;
			sqlParameters[3] = new SqlParameter("@ID_IS_object", DbType.Int32);
			sqlParameters[3].Value = inpISObjectID;

			try
			{
				// The scalar the procedure returns becomes the new group ID. Convert.ToInt32 gives
				// 0 for a null result and throws for DBNull, and the catch block turns that into
				// SQL_QUERY_ERROR.
				outAccountGroupID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_AccountGroup", sqlParameters));
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// The exception is logged just as in the readers. outAccountGroupID then keeps its
				// input value and SQL_QUERY_ERROR is returned.
				MessageLogRequest logRequest;
				logRequest = new MessageLogRequest();
				logRequest.Description = err.Source;
				logRequest.Message = err.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal;
				logRequest.LogFileID = LogFileIdentifier.LOGFILE_ERROR;
				logRequest.RequestType = LogRequestType.ERROR;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.SQL_QUERY_ERROR;
			}

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Reads account group type.
		/// </summary>
		/// <param name="inpAccountGroupID">account group identificator.</param>
		/// <param name="outAccountGroupType">account group type to output.</param>
		/// <returns>Result code.</returns>
		public int ReadAccountGroupType(int inpAccountGroupID, ref short outAccountGroupType)
		{
			// Returns GetAccountGroupType's code; ReadAccountGroupIDByTypeFromList calls this once
			// for each candidate ID.
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			microCoreResult = GetAccountGroupType(inpAccountGroupID, ref outAccountGroupType);
			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets account group type.
		/// </summary>
		/// <param name="inpAccountGroupID">account group identificator.</param>
		/// <param name="outAccountGroupType">account group type to output.</param>
		/// <returns>Result code.</returns>
		private int GetAccountGroupType(int inpAccountGroupID, ref short outAccountGroupType)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			SqlParameter[] sqlParameters = new SqlParameter[1];
			sqlParameters[0] = new SqlParameter("@ID_account_group", DbType.Int32);
			sqlParameters[0].Value = inpAccountGroupID;

			try
			{
				SqlDataReader sqlReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_AccountGroup", sqlParameters);
				// Column 1 is read with GetInt16, so the type column must come back as smallint.
				// Any other SQL type raises InvalidCastException, which ends up as
				// SQL_QUERY_ERROR.
				if(sqlReader.Read())
					outAccountGroupType = sqlReader.GetInt16(1);
				sqlReader.Close();
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// Errors are handled as in the other readers, and outAccountGroupType is left as
				// it was.
				MessageLogRequest logRequest;
				logRequest = new MessageLogRequest();
				logRequest.Description = err.Source;
				logRequest.Message = err.Message;
				logRequest.Priority = (int)TracePrior.TP_Normal;
				logRequest.LogFileID = LogFileIdentifier.LOGFILE_ERROR;
				logRequest.RequestType = LogRequestType.ERROR;
				_MicroCore.LogObjectMod.WriteMessage(logRequest);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.SQL_QUERY_ERROR;
			}

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Reads account group type to which "discount supply function" is assigned.
		/// </summary>
		/// <param name="outAccountGroupType">account group type to output.</param>
		/// <returns>Result code.</returns>
		public int ReadAccountGroupTypeForDiscountSupply(ref short outAccountGroupType)
		{
			// Returns the code of the settings lookup done by
			// GetAccountGroupTypeForDiscountSupply.
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			microCoreResult = GetAccountGroupTypeForDiscountSupply(ref outAccountGroupType);
			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets account group type to which "discount suppy function" is assigned.
		/// </summary>
		/// <param name="outAccountGroupType">account group type to output.</param>
		/// <returns>Result code.</returns>
		private int GetAccountGroupTypeForDiscountSupply(ref short outAccountGroupType)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// setting starts as null and is filled by ReadSettingByKey; it is only dereferenced
			// after FINISHED.
			BaseData setting = null;
			// Looks the value up under the keys Users, AccountGroup and
			// AccountGroupTypeForDiscountSupply through sp_read_SettingByKey, not in the account
			// group table.
			microCoreResult = (int)_MicroCore.GlobalSettings.ReadSettingByKey("Users", "AccountGroup", "AccountGroupTypeForDiscountSupply", ref setting, "sp_read_SettingByKey");
			// The value column is converted only on FINISHED; any other code leaves
			// outAccountGroupType unchanged and is passed back. Convert.ToInt16 needs a value from
			// -32768 to 32767. For example, "3" gives 3, while "40000" throws OverflowException.
			if(microCoreResult == (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED)
				outAccountGroupType = Convert.ToInt16(setting.Data[setting.Data.ColumnMapping["value"]]);

			return microCoreResult;
		}

		// =================================================================
		private int CreateAccountGroupSupplyFCID(ref int outFunctionClassID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		private int CreateAccountGroupLogEntry(int inpAccountGroupID, string inpRefusalReason, int inpSessionID, ref LoggedRequest outLoggedRequest)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		private int SplitAccountGroupData(AccountGroupData inpAccountGroupData, ref AccountGroupAttributes outAccountGroup, ref ISObjectData outISObjectData, ref RightsHolderData outRightsHolderData)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}
	}
}
