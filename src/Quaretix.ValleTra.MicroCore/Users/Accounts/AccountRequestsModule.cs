/*
 * Handles account requests: counting an account's orders, assigning an account to an account
 * group, and further request methods. The request methods follow one sequence. They obtain the
 * function class ID and run CheckRights for the session. They perform the action only when the
 * check returns OK, then build and store a logged request whatever the outcome. Database work goes
 * through stored procedures on the MicroCore database engine. Exceptions are written with
 * _MicroCore.WriteError at normal priority and reported as SQL_QUERY_ERROR.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	using System;
	using System.Collections;
	using System.Data.SqlClient;

	using Quaretix.ValleTra.Misc;
	using Quaretix.ValleTra.Misc.Logging;
	using Quaretix.ValleTra.MicroCore;
	using Quaretix.ValleTra.MicroCore.Bases;
	using Quaretix.ValleTra.MicroCore.Users.Rights;
	using Quaretix.ValleTra.MicroCore.Users.Logging;

	public partial class AccountRequestsModule : BaseModule
	{
		/// <summary>
		/// Passes the MicroCore module to BaseModule; the database, error writing, rights checks
		/// and request logging all go through _MicroCore.
		/// </summary>
		public AccountRequestsModule(MicroCoreModule inMicroCoreModule):base(inMicroCoreModule)
		{
		}

		// =================================================================
		// counts how many orders specified account created
		//
		// input:
		// = Account Identificator
		//
		// output:
		// = Count of orders
		//
		public int ReadAccountNumberOfOrdersRequest(int inpAccountID, ref int outCount)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			// Returns the code and count from ReadAccountNumberOfOrders unchanged.
			microCoreResult = this.ReadAccountNumberOfOrders(inpAccountID, ref outCount);

			return microCoreResult;
		}

		// =================================================================
		private int ReadAccountNumberOfOrders(int inpAccountID, ref int outCount)
		{
			// Order IDs are gathered into this list and counted afterwards.
			ArrayList accountOrderIDList = new ArrayList();
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			SqlParameter[] sqlParameters = new SqlParameter[1];
			// This SqlParameter constructor infers the SQL type from the int value, unlike the
			// explicitly typed parameters in the other modules.
			sqlParameters[0] = new SqlParameter("@ID_account", inpAccountID);

			try
			{
				SqlDataReader sqlReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_AccountOrders", sqlParameters);
				// Each row adds its column 0 as an Int32 order ID; an account with no orders
				// leaves the list empty.
				while(sqlReader.Read())
					accountOrderIDList.Add(sqlReader.GetInt32(0));
				sqlReader.Close();
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				// Errors go through the MicroCore WriteError helper rather than a log request
				// built by hand.
				_MicroCore.WriteError(err, (int)TracePrior.TP_Normal);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.SQL_QUERY_ERROR;
			}

			// The list goes to the counting helper even after an error. At that point it holds
			// only the IDs read before the failure, or none if the procedure call itself failed.
			_MicroCore.Bases.List.ListCountItems(accountOrderIDList, ref outCount);

			return microCoreResult;
		}

		// =================================================================
		// assigns account to account group
		//
		public int AssignAccountToAccountGroupReq(int inpAccountGroupID, int inpAccountID, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason)
		{
			LoggedRequest logEntry = new LoggedRequest();
			// Starts as UNASSIGNED and is set by AssignAccntToAccountGroupSupplyFCID before the
			// check.
			int reqFunctionClassID = (int)Quaretix.ValleTra.MicroCore.FunctionEnum.UNASSIGNED;
			short rightsGrantedResult = (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.Failed;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			this.AssignAccntToAccountGroupSupplyFCID(ref reqFunctionClassID);

			// Passes object ID 0 and right type 0, so the function class and the session are the
			// only inputs that depend on the request.
			_MicroCore.Users.Rights.RightsChecking.CheckRights(reqFunctionClassID, 0, 0, inpSessionID, ref outRefusalReason, ref rightsGrantedResult);

			// Only an OK result performs the assignment and fetches the accept info; any other
			// result returns INITIALIZED.
			if(rightsGrantedResult == (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.OK)
			{
				// The caller gets the assignment's code: FINISHED or SQL_QUERY_ERROR.
				microCoreResult = this.AssignAccountToAccountGroup(inpAccountGroupID, inpAccountID);
				this.AssignAccntToAccountGroupSupplyAI(ref outAcceptInfo);
			}

			// Logging runs for granted and refused requests alike, with the accept info, the
			// refusal reason and the session ID.
			AssignAccntToAccountGroupLogEntry(outAcceptInfo, outRefusalReason, inpSessionID, ref logEntry);
			_MicroCore.LoggedRequest.StoreLoggedRequestData(logEntry);

			return microCoreResult;
		}

		// -----------------------------------------------------------------
		/// <summary>
		/// Gets function identificator for function of account to accoung group assignment.
		/// </summary>
		/// <param name="outFunctionClassID">function identificator to output.</param>
		/// <returns>Result code.</returns>
		private int AssignAccntToAccountGroupSupplyFCID(ref int outFunctionClassID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// assigns account to account group
		//
		private int AssignAccountToAccountGroup(int inpAccountGroupID, int inpAccountID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			// Both IDs go to sp_create_AccountInAccountGroup as parameters whose types are
			// inferred from the int values.
			SqlParameter[] sqlParameters = new SqlParameter[2];
			sqlParameters[0] = new SqlParameter("@ID_account_group", inpAccountGroupID);
			sqlParameters[1] = new SqlParameter("@ID_account", inpAccountID);

			try
			{
				// Runs as a non-query, so no ID comes back; success means only that no exception
				// was thrown.
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_create_AccountInAccountGroup", sqlParameters);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.FINISHED;
			}
			catch(Exception err)
			{
				_MicroCore.WriteError(err, (int)TracePrior.TP_Normal);
				microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.SQL_QUERY_ERROR;
			}

			return microCoreResult;
		}

		// =================================================================
		// gets acceptance info on account to account group assignment
		//
		private int AssignAccntToAccountGroupSupplyAI(ref string outAcceptInfo)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			
			return microCoreResult;
		}

		// =================================================================
		// logs account to Account Group assignment
		//
		private int AssignAccntToAccountGroupLogEntry(string inpAcceptInfo, string inpRefusalReason, int inpSessionID, ref LoggedRequest outLoggedRequest)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================

		private int AssignCurrencyToAccountRequest()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// changes ISObjects rights
		//
		private int UpdateAccountRightsToISObjectReq()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		private int AddRightsToISObjectToAccountRequest(int inpAccountID, int inpISObjectID, RightsToISObject inpRightsToISObject, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason, ref int outRightsToISObjectID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// assigns product to account as wished product
		//
		private int AssignProductToAccountAsWishedReq()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// assigns delivery method to specified account 
		//
		private int AssignDeliveryMethodToAccountReq(int inpAccountID, int inpDeliveryMethodID, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason)
		{
			int reqFunctionClassID = (int)Quaretix.ValleTra.MicroCore.FunctionEnum.UNASSIGNED;
			short reqRightType = 0;
			LoggedRequest logEntry = new LoggedRequest();
			int reqISObjectID = 0;
			short rightsGrantedResult = (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.Failed;
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			// The function class and right type are filled in before CheckRights reads them; the
			// object ID passed to the check stays 0.
			this.AssignDelMethodToAccountSupplyFCID(ref reqFunctionClassID);
			this.AssignDelMethodToAccountSupplyRT(ref reqRightType);

			_MicroCore.Users.Rights.RightsChecking.CheckRights(reqFunctionClassID, reqISObjectID, reqRightType, inpSessionID, ref outRefusalReason, ref rightsGrantedResult);

			// The delivery method assignment and the accept info run only when CheckRights returns
			// OK.
			if(rightsGrantedResult == (short)Quaretix.ValleTra.MicroCore.EnumCheckResult.OK)
			{
				AssignDeliveryMethodToAccount(inpAccountID, inpDeliveryMethodID);
				AssignDelMethodToAccountSupplyAI(ref outAcceptInfo);				
			}

			// The log entry is built from the accept info and refusal reason and stored in every
			// case.
			AssignDelMethodToAccountLogEntry(outAcceptInfo, outRefusalReason, ref logEntry);
			_MicroCore.LoggedRequest.StoreLoggedRequestData(logEntry);

			return microCoreResult;
		}

		// =================================================================
		// obtains fucntion requested by requesting function level 1
		//
		private int AssignDelMethodToAccountSupplyFCID(ref int outFunctionClassID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// obtains rightType level 1
		//
		private int AssignDelMethodToAccountSupplyRT(ref short outRightType)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		/// <summary>
		/// Assigns delivery method to account.
		/// </summary>
		/// <param name="inpAccountID">account identificator.</param>
		/// <param name="inpDeliveryMethodID">delivery method identificator.</param>
		/// <returns>Result code.</returns>
		private int AssignDeliveryMethodToAccount(int inpAccountID, int inpDeliveryMethodID)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// obtains acceptance response
		//
		private int AssignDelMethodToAccountSupplyAI(ref string outAcceptInfo)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;
			
			return microCoreResult;
		}

		// =================================================================
		// logs account to delivery method assignment
		//
		private int AssignDelMethodToAccountLogEntry(string inpAcceptInfo, string inpRefusalReason, ref LoggedRequest outLoggedRequest)
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}

		// =================================================================
		// assigns payment method to account
		//
		public int AssignPaymentMethodToAccountReq()
		{
			int microCoreResult = (int)Quaretix.ValleTra.MicroCore.RESULT_STATE.INITIALIZED;

			return microCoreResult;
		}
	}
}
