/*
 * Reads and stores account partner data and adds accounting periods to a partner, all through
 * stored procedures run by the MicroCore database engine. An account's partner ID comes from
 * sp_read_AccountPartner. A partner is created by sp_create_AccountPartner from nine parameters,
 * and an accounting period by sp_create_AccountingPeriod, linked to that partner.
 * AddAccountingPeriodToPartnerReq wraps the period insert in a rights check and a logged request,
 * and the insert first looks up the account's partner. A partner must therefore be stored for the
 * account before any period can be added. Failures are written to the error log and reported as
 * SQL_QUERY_ERROR.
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

	public partial class AccountPartnerModule : BaseModule
	{
		/// <summary>
		/// Passes the MicroCore module to BaseModule; all database and log calls here go through
		/// _MicroCore.
		/// </summary>
		public AccountPartnerModule(MicroCoreModule inMicroCoreModule):base(inMicroCoreModule)
		{
		}

		// =================================================================
		/// <summary>
		/// Reads account Account Partner ID.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="outAccountPartnerID">identificator of account partner to output.</param>
		/// <returns>Result code.</returns>
		public int ReadAccountAccountPartnerID(int inpAccountID, ref int outAccountPartnerID)
		{
			// Returns the code of GetAccountAccountPartnerID; AddAccountingPeriodToPartner relies
			// on this read to find the partner.
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			microCoreResult = GetAccountAccountPartnerID(inpAccountID, ref outAccountPartnerID);
			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets the account Account Partner ID.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="outAccountPartnerID">identificator of account partner to output.</param>
		/// <returns>Result code.</returns>
		private int GetAccountAccountPartnerID(int inpAccountID, ref int outAccountPartnerID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
      // The account ID is the only parameter, so the partner row is looked up by account and not
      // by partner ID.
      SqlParameter[] sqlParameters = new SqlParameter[1];
			sqlParameters[0] = new SqlParameter("@ID_account", DbType.Int32);
			sqlParameters[0].Value = inpAccountID;

			try
			{
				SqlDataReader sqlReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_AccountPartner", sqlParameters);
				// Column 0 of the first row is the partner ID. With no row, the out value is not
				// written and FINISHED is still returned, which is why
				// AddAccountingPeriodToPartner starts from 0 and checks for it.
				if(sqlReader.Read())
					outAccountPartnerID = sqlReader.GetInt32(0);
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

		// =================================================================
		/// <summary>
		/// Stores the account partner data.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="inpAccountPartnerData">account partner data for store.</param>
		/// <param name="outAccountPartnerID">identificator of account partner to output.</param>
		/// <returns>Result code.</returns>
		public int StoreAccountPartnerData(int inpAccountID, AccountPartnerData inpAccountPartnerData, ref int outAccountPartnerID)
		{
			// A fresh value that SplitAccountPartnerData overwrites before it is used.
			AccountPartner accountPartner = new AccountPartner();
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			// Takes out the AccountPartner part of the data. Its result code is not kept, so the
			// code returned is that of the insert alone.
			SplitAccountPartnerData(inpAccountPartnerData, ref accountPartner);
			// Inserts the partner for inpAccountID and returns the new partner ID through
			// outAccountPartnerID.
			microCoreResult = StoreAccountPartner(inpAccountID, accountPartner, ref outAccountPartnerID);

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Stores the account partner.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="inpAccountPartner">object with account partner data to store.</param>
		/// <param name="outAccountPartnerID">account partner identificator to output.</param>
		/// <returns>Result code.</returns>
		private int StoreAccountPartner(int inpAccountID, AccountPartner inpAccountPartner, ref int outAccountPartnerID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// Nine parameters map the partner fields one to one. Margin, following margin and
			// customer discount are sent as Double, and the following margin expiry as DateTime.
			// Accounting period type and month starting day are Int16, and the number of days is
			// Int32. The partner ID and the owning account ID are Int32.
			SqlParameter[] sqlParameters = new SqlParameter[9];
			sqlParameters[0] = new SqlParameter("@margin", DbType.Double);
			sqlParameters[0].Value = inpAccountPartner.Margin;
			sqlParameters[1] = new SqlParameter("@following_margin", DbType.Double);
			sqlParameters[1].Value = inpAccountPartner.FollowingMargin;
			sqlParameters[2] = new SqlParameter("@following_margin_expiry", DbType.DateTime);
			sqlParameters[2].Value = inpAccountPartner.FollowingMarginExpiry;
			sqlParameters[3] = new SqlParameter("@accounting_period_type", DbType.Int16);
			sqlParameters[3].Value = inpAccountPartner.AccountingPeriodType;
			sqlParameters[4] = new SqlParameter("@accounting_month_starting_day", DbType.Int16);
			sqlParameters[4].Value = inpAccountPartner.AccountingMonthStartingDay;
			sqlParameters[5] = new SqlParameter("@accounting_month_number_of_days", DbType.Int32);
			sqlParameters[5].Value = inpAccountPartner.AccountingMonthNumberOfDays;
			sqlParameters[6] = new SqlParameter("@customer_discount", DbType.Double);
			sqlParameters[6].Value = inpAccountPartner.CustomerDiscount;
			sqlParameters[7] = new SqlParameter("@partner_ID", DbType.Int32);
			sqlParameters[7].Value = inpAccountPartner.PartnerID;
			sqlParameters[8] = new SqlParameter("@ID_account", DbType.Int32);
			sqlParameters[8].Value = inpAccountID;

			try
			{
				// The scalar returned by sp_create_AccountPartner becomes the new partner ID. A
				// null gives 0 through Convert.ToInt32, and DBNull throws into the catch block.
				outAccountPartnerID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_AccountPartner", sqlParameters));
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// On failure the error is logged, outAccountPartnerID keeps its input value and
				// SQL_QUERY_ERROR is returned.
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
		/// <summary>
		/// Adds the accounting period to partner request.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="inpAccountingPeriod">object with accounting period data for storing.</param>
		/// <param name="inpSessionID">session identificator.</param>
		/// <param name="outAcceptInfo">accept information.</param>
		/// <param name="outAccountingPeriodID">accounting period identificator to output.</param>
		/// <param name="outRefusalReason">refusal reason.</param>
		/// <returns>Result code.</returns>
		private int AddAccountingPeriodToPartnerReq(int inpAccountID, AccountingPeriod inpAccountingPeriod, int inpSessionID, ref string outAcceptInfo, ref int outAccountingPeriodID, ref string outRefusalReason)
		{
			// The grant result starts as Failed, so the insert runs only if CheckRights sets it to
			// OK.
			short rightsGrantedResult = (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.Failed;
			LoggedRequest logEntry = new LoggedRequest();
			// The right type, function class and object ID describe the request to the rights
			// check; the object ID stays 0.
			short reqRightType = 0;
			int reqFunctionClassID = (int)Quaretix.ValleTra.MicroCore.FunctionEnum.UNASSIGNED;
			int reqISObjectID = 0;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			// The function class and right type are filled in before CheckRights reads them.
			this.AddAccntingPeriodToPartnerSupplyFCID(ref reqFunctionClassID);
			this.AddAccntingPeriodToPartnerSupplyRT(ref reqRightType);

			// CheckRights judges the request for the given session and may write a refusal reason
			// into outRefusalReason.
			_MicroCore.Users.Rights.RightsChecking.CheckRights(reqFunctionClassID, reqISObjectID, reqRightType, inpSessionID, ref outRefusalReason, ref rightsGrantedResult);

			// Any result other than OK (Failed, HigherLevelCheckRequired, RightsNotConfirmed or
			// Unknown) skips the insert and leaves microCoreResult at INITIALIZED.
			if(rightsGrantedResult == (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.OK)
			{
				microCoreResult = this.AddAccountingPeriodToPartner(inpAccountID, inpAccountingPeriod, ref outAccountingPeriodID);
			}

			// The log entry is built and stored whether or not rights were granted, so refused
			// requests are logged too.
			AddAccntingPeriodToPartnerLogEntry(outAcceptInfo, inpAccountID, outRefusalReason, ref logEntry);
			_MicroCore.LoggedRequest.StoreLoggedRequestData(logEntry);

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		// gets function identificator of "AddAccntingPeriodToPartnerReqest" function
		//
		private int AddAccntingPeriodToPartnerSupplyFCID(ref int outFunctionClassID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		// gets right type for requested addition to partner
		//
		private int AddAccntingPeriodToPartnerSupplyRT(ref short outRightType)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		/// <summary>
		/// Performs action of adding of account accounting period.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="inpAccountingPeriod">object with accounting period data for storing.</param>
		/// <param name="outAccountingPeriodID">accounting period identificator to output.</param>
		/// <returns>Result code.</returns>
		private int AddAccountingPeriodToPartner(int inpAccountID, AccountingPeriod inpAccountingPeriod, ref int outAccountingPeriodID)
		{
			// Starts at 0 because the partner read leaves it unchanged when the account has no
			// partner.
			int accountPartnerID = 0;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			microCoreResult = this.ReadAccountAccountPartnerID(inpAccountID, ref accountPartnerID);
			// A successful read that found no partner becomes DBITEMNOTEXISTS. For example, an
			// account with no partner row gives FINISHED with ID 0, which turns into
			// DBITEMNOTEXISTS, and no period is stored.
			if(microCoreResult == (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED && accountPartnerID == 0)
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.DBITEMNOTEXISTS;
			// The insert runs only when the read succeeded and found a partner; otherwise the
			// read's code, or DBITEMNOTEXISTS, is returned.
			if(microCoreResult == (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED)
				microCoreResult = this.StoreAccountingPeriod(accountPartnerID, inpAccountingPeriod, ref outAccountingPeriodID);

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Stores the accounting period.
		/// </summary>
		/// <param name="inpAccountPartnerID">account partner identificator.</param>
		/// <param name="inpAccountingPeriod">object with accounting period data for storing.</param>
		/// <param name="outAccountingPeriodID">accounting period identificator to output.</param>
		/// <returns>Result code.</returns>
		private int StoreAccountingPeriod(int inpAccountPartnerID, AccountingPeriod inpAccountingPeriod, ref int outAccountingPeriodID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// Five parameters for sp_create_AccountingPeriod: start and end as DateTime,
			// commission as Double, the currency code and the owning partner ID.
			SqlParameter[] sqlParameters = new SqlParameter[5];
			sqlParameters[0] = new SqlParameter("@start", DbType.DateTime);
			sqlParameters[0].Value = inpAccountingPeriod.Start;
			sqlParameters[1] = new SqlParameter("@end", DbType.DateTime);
			sqlParameters[1].Value = inpAccountingPeriod.End;
			sqlParameters[2] = new SqlParameter("@commission", DbType.Double);
			sqlParameters[2].Value = inpAccountingPeriod.Commission;
			// AnsiStringFixedLength sends the currency code as fixed-length, non-Unicode text.
			sqlParameters[3] = new SqlParameter("@currency_code", DbType.AnsiStringFixedLength);
			sqlParameters[3].Value = inpAccountingPeriod.CurrencyCode;
			sqlParameters[4] = new SqlParameter("@ID_account_partner", DbType.Int32);
			sqlParameters[4].Value = inpAccountPartnerID;

			try
			{
				// The scalar from the procedure is the new period ID. On failure the error is
				// logged, SQL_QUERY_ERROR is returned and outAccountingPeriodID stays as it was
				// given.
				outAccountingPeriodID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_AccountingPeriod", sqlParameters));
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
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
		private int AddAccntingPeriodToPartnerLogEntry(string inpAcceptInfo, int inpAccountID, string inpRefusalReason, ref LoggedRequest outLoggedRequest)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Splits account partner data.
		/// </summary>
		/// <param name="inpAccountPartnerData">account partner data for splitting.</param>
		/// <param name="outAccountPartner">account partner object to output.</param>
		/// <returns>result code.</returns>
		private int SplitAccountPartnerData(AccountPartnerData inpAccountPartnerData, ref AccountPartner outAccountPartner)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// Copies only the AccountPartner member of the data into the output.
			outAccountPartner = inpAccountPartnerData.AccountPartner;

			return microCoreResult;
		}
	}
}
