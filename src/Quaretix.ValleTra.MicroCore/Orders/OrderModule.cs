/*
 * Reads order and payment rows through stored procedures on the MicroCore module's database engine
 * and copies the result into a BaseData object or a single ID. The two payment readers run
 * whatever procedure the caller names. They copy only the first row into the caller's BaseData and
 * build its column mapping from that procedure. Two result conventions are used side by side: the
 * BaseData readers return RESULT_STATE, and the ID lookup and insert return ReturnStates cast to
 * int. On every path shown, database exceptions are logged and turned into SQL_QUERY_ERROR instead
 * of being thrown to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Orders
{
    public class OrderModule : BaseModule
	{
		#region Constructor - destructor

        public OrderModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }
		#endregion Constructor - destructor



		#region MicroCore methods

		#region RESULT_STATE methods

		/// <summary>
		/// Loads the order's payment from the database.
		/// </summary>
		/// <param name="inpVarSymbol">Optional parameter</param>
		/// <param name="inpPaymentID">Optional parameter</param>
		/// <param name="outPaymentData">Payment data</param>
		/// <param name="ProcedureName">Stored procedure name</param>
		/// <returns>Result state of method</returns>
		public RESULT_STATE ReadOrderPaymentByVarSymbol(string inpVarSymbol,
		                                                int inpPaymentID,
		                                                ref BaseData outPaymentData,
		                                                string ProcedureName)
		{
			// Every path below overwrites this value, so a caller never gets INITIALIZED back from
			// this method.
			RESULT_STATE rtRes = RESULT_STATE.INITIALIZED;
			
			// The parameters get their types here and their values just below, by index, so the
			// order of this array and those indexes must change together.
			SqlParameter[] SqlParams = {
				new SqlParameter("@strVarSymbol", DbType.AnsiStringFixedLength),
				new SqlParameter("@intIDPayment", DbType.Int32)
			};

			// Both search keys are always sent; the procedure named by the caller decides which of
			// them it actually matches on.
			SqlParams[0].Value = inpVarSymbol;
			SqlParams[1].Value = inpPaymentID;

			
			// The reader is declared outside the try block so that finally can close it when Read
			// or the mapping step throws.
			SqlDataReader SqlDR = null;
			try
			{
				// The procedure name comes from the caller, so this method serves any procedure
				// that accepts exactly these two parameters.
				SqlDR = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, SqlParams);
				// Only the first row is consumed; any further rows in the result are ignored.
				if (SqlDR.Read())
				{
					// The status from AssignObjectSQLData becomes the method's result, and only
					// FINISHED goes on to build the column mapping.
					rtRes = AssignObjectSQLData(ref outPaymentData, SqlDR);
					// This dereferences outPaymentData.Data, so the object left by the assignment
					// must have Data set; the name is passed lowercased, e.g. "sp_Read_Payment"
					// becomes "sp_read_payment".
					if (rtRes == RESULT_STATE.FINISHED) CreateColumnMapping(SqlDR, ref outPaymentData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					// An empty result is reported as DBITEMNOTEXISTS rather than as an error, so
					// callers can tell a missing payment from a failed query.
					rtRes = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch(Exception err)
			{
				// The exception is written to the log with priority 1 and is not rethrown; the
				// caller sees only SQL_QUERY_ERROR.
				_MicroCore.WriteError(err, 1);
				rtRes = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				// This closes the reader after a found row, after an empty result and after an
				// exception.
				if (SqlDR != null) SqlDR.Close();
			}
			
			return rtRes;
		}

		/// <summary>
		/// Loads the order's payment from the database.
		/// </summary>
		/// <param name="inpTransactionId">Optional parameter</param>
		/// <param name="inpVarSymbol">Optional parameter</param>
		/// <param name="inpPaymentID">Optional parameter</param>
		/// <param name="outPaymentData">Payment data</param>
		/// <param name="ProcedureName">Stored procedure name</param>
		/// <returns>Result state of method</returns>
		public RESULT_STATE ReadOrderPaymentByTransactionId(string inpTransactionId,
		                                                    string inpVarSymbol,
		                                                    int inpPaymentID,
		                                                    ref BaseData outPaymentData,
		                                                    string ProcedureName)
		{
			// Same flow and result states as ReadOrderPaymentByVarSymbol, with the transaction ID
			// added as a third search key.
			RESULT_STATE rtRes = RESULT_STATE.INITIALIZED;
			
			// The transaction ID is placed first, so every later index is shifted by one compared
			// with ReadOrderPaymentByVarSymbol.
			SqlParameter[] SqlParams = {
				new SqlParameter("@strTransactionId", DbType.AnsiStringFixedLength),
				new SqlParameter("@strVarSymbol", DbType.AnsiStringFixedLength),
				new SqlParameter("@intIDPayment", DbType.Int32)
			};

			SqlParams[0].Value = inpTransactionId;
			SqlParams[1].Value = inpVarSymbol;
			SqlParams[2].Value = inpPaymentID;

			
			SqlDataReader SqlDR = null;
			try
			{
				// The reader's outcome maps the same way as in the other payment reader: first row
				// only, DBITEMNOTEXISTS when empty, SQL_QUERY_ERROR on an exception.
				SqlDR = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, SqlParams);
				if (SqlDR.Read())
				{
					rtRes = AssignObjectSQLData(ref outPaymentData, SqlDR);
					if (rtRes == RESULT_STATE.FINISHED) CreateColumnMapping(SqlDR, ref outPaymentData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					rtRes = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch(Exception err)
			{
				_MicroCore.WriteError(err, 1);
				rtRes = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (SqlDR != null) SqlDR.Close();
			}
			
			return rtRes;
		}

        #endregion RESULT_STATE methods

        #region TRUE_FALSE methods

        /// <summary>
        /// Reads information about related IS Object from Order table
        /// </summary>
        /// <param name="inpOrderID">Order ID</param>
        /// <param name="outISObjectID">IS Object ID</param>
		/// <returns>Returns result state of method</returns>
        public int ReadOrderISObjectID(int inpOrderID, ref int outISObjectID)
        {
            // The public entry point returns the private lookup's status unchanged.
            int rtRes = (int)ReturnStates.INITIALIZED;

            // outISObjectID keeps the caller's value unless a row is found.
            rtRes = GetOrderISObjectID(inpOrderID, ref outISObjectID);

            return rtRes;
        }

        /// <summary>
        /// Reads information about related IS Object from Order table
        /// </summary>
        /// <param name="inpOrderID">Order ID</param>
        /// <param name="outISObjectID">IS Object ID</param>
		/// <returns>Returns result state of method</returns>
        private int GetOrderISObjectID(int inpOrderID, ref Int32 outISObjectID)
		{
			int rtRes = (int)ReturnStates.INITIALIZED;
            // The single key is typed Int32 here and gets its value from inpOrderID just below.
            SqlParameter[] SqlParams = {
				new SqlParameter("@ID_order", DbType.Int32), 
			};

            SqlParams[0].Value = inpOrderID;


            try
            {
                // The procedure name is fixed here, unlike in the RESULT_STATE readers, which take
                // it from the caller.
                SqlDataReader SqlDR = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Order", SqlParams);

                if (SqlDR.Read())
                {
                    // The IS object ID is read by position, so it must stay at ordinal 28 (the
                    // 29th column) of sp_read_Order's result; GetInt32 throws if that column is
                    // null or not an int, and the catch below turns that into SQL_QUERY_ERROR.
                    outISObjectID = SqlDR.GetInt32(28);
                    rtRes = (int)ReturnStates.FINISHED;
                }
                else
                    rtRes = (int)ReturnStates.DBITEMNOTEXISTS;

                // The reader is closed only on this path; an exception thrown while reading skips
                // this line.
                SqlDR.Close();
            }
            catch (Exception err)
            {
                // This path logs through a DB_LOG error request built from the exception's Source
                // and Message, not through WriteError as the RESULT_STATE readers do.
                Misc.Logging.MessageLogRequest LoggingRequest = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();

                LoggingRequest.Description = err.Source;
                LoggingRequest.Message = err.Message;
                LoggingRequest.Priority = 1;
                LoggingRequest.LogFileID = Misc.Logging.LogFileIdentifier.DB_LOG;
                LoggingRequest.RequestType = Misc.Logging.LogRequestType.ERROR_LOG;

                _MicroCore.LogObjectMod.WriteMessage(LoggingRequest);

                // Any exception from the call, the read or the close ends here with
                // SQL_QUERY_ERROR, and outISObjectID may still hold the caller's value.
                rtRes = (int)ReturnStates.SQL_QUERY_ERROR;
            }
            
            return rtRes;
        }




		/// <summary>
		/// Stores Order to the database.
		/// </summary>
		/// <param name="inpISObjectID">IS Object ID</param>
		/// <param name="inpOrder">Order</param>
		/// <param name="outOrderID">Order ID</param>
		/// <returns>Result state of method</returns>
        private int StoreOrder(int inpISObjectID, OrderAttributes inpOrder, ref int outOrderID)
		{
			// The new order's key comes back through outOrderID only when the insert succeeds.
			int rtRes = (int)ReturnStates.INITIALIZED;

            // Each position in this array is tied to the index assignments below, e.g. position 28
            // carries the IS object ID, so adding a parameter means shifting every later index.
            SqlParameter[] SqlParams = {
				null,
				new SqlParameter("@document_number", DbType.Int32),
				new SqlParameter("@subject_info", DbType.AnsiStringFixedLength),
				new SqlParameter("@created_on", DbType.DateTime),
				new SqlParameter("@accepted_on", DbType.DateTime),
				new SqlParameter("@executed_on", DbType.DateTime),
				new SqlParameter("@cancel_possible_till", DbType.DateTime),
				new SqlParameter("@expires_on", DbType.DateTime),
				new SqlParameter("@order_state", DbType.Int16),
				new SqlParameter("@cancel_requested", DbType.Int16),
				new SqlParameter("@cancel_due_to_merge_requested", DbType.Int16),
				new SqlParameter("@sequential_execution_requested", DbType.Int16),
				new SqlParameter("@execute_sequentially", DbType.Int16),
				new SqlParameter("@accounted", DbType.Int16),
				new SqlParameter("@exchange_rate_used_for_conversion", DbType.Double),
				new SqlParameter("@comment", DbType.AnsiStringFixedLength),
				new SqlParameter("@customer_price", DbType.Double),
				new SqlParameter("@customer_price_with_VAT", DbType.Double), 
				new SqlParameter("@customer_price_and_postage_packing", DbType.Double), 
				new SqlParameter("@customer_price_and_postage_packing_with_VAT", DbType.Double), 
				new SqlParameter("@customer_price_and_payment", DbType.Double), 
				new SqlParameter("@customer_price_and_payment_with_VAT", DbType.Double),
				new SqlParameter("@merchant_price", DbType.Double),
				new SqlParameter("@merchant_price_with_VAT", DbType.Double),
				new SqlParameter("@merchant_price_and_postage_packing", DbType.Double),
				new SqlParameter("@merchant_price_and_postage_packing_with_VAT", DbType.Double),
				new SqlParameter("@merchant_price_and_payment", DbType.Double),
				new SqlParameter("@merchant_price_and_payment_with_VAT", DbType.Double),
				new SqlParameter("@ID_IS_object", DbType.Int32),
				new SqlParameter("@ID_currency", DbType.Int32),
				new SqlParameter("@ID_root_currency", DbType.Int32),
				new SqlParameter("@ID_account", DbType.Int32),
				new SqlParameter("@ID_account_partner", DbType.Int32),
				new SqlParameter("@ID_merged_order", DbType.Int32)
			};

            SqlParams[1].Value = inpOrder.DocumentNumber;
            SqlParams[2].Value = inpOrder.SubjectInfo;
            SqlParams[3].Value = inpOrder.CreatedOn;
            SqlParams[4].Value = inpOrder.AcceptedOn;
            SqlParams[5].Value = inpOrder.ExecutedOn;
            SqlParams[6].Value = inpOrder.CancelPossibleTill;
            SqlParams[7].Value = inpOrder.ExpiresOn;
            SqlParams[8].Value = inpOrder.OrderState;
            SqlParams[9].Value = inpOrder.CancelRequested;
            SqlParams[10].Value = inpOrder.CancelDueToMergeRequested;
            SqlParams[11].Value = inpOrder.SequentialExecutionRequested;
			SqlParams[12].Value = inpOrder.ExecuteSequentially;
			SqlParams[13].Value = inpOrder.Accounted;
			SqlParams[14].Value = inpOrder.ExchangeRateUsedForConversion;
			SqlParams[15].Value = inpOrder.Comment;
			SqlParams[16].Value = inpOrder.CustomerPrice;
			SqlParams[17].Value = inpOrder.CustomerPriceWithVAT;
			SqlParams[18].Value = inpOrder.CustomerPriceAndPostagePacking;
			SqlParams[19].Value = inpOrder.CustomerPriceAndPostagePackingWithVAT;
			SqlParams[20].Value = inpOrder.CustomerPriceAndPayment;
			SqlParams[21].Value = inpOrder.CustomerPriceAndPaymentWithVAT;
			SqlParams[22].Value = inpOrder.MerchantPrice;
			SqlParams[23].Value = inpOrder.MerchantPriceWithVAT;
			SqlParams[24].Value = inpOrder.MerchantPriceAndPostagePacking;
			SqlParams[25].Value = inpOrder.MerchantPriceAndPostagePackingWithVAT;
			SqlParams[26].Value = inpOrder.MerchantPriceAndPayment;
			SqlParams[27].Value = inpOrder.MerchantPriceAndPaymentWithVAT;
            // The value is taken from inpOrder.IDISObject; the inpISObjectID argument is not read
            // in this method.
            SqlParams[28].Value = inpOrder.IDISObject;
            SqlParams[29].Value = inpOrder.IDCurrency;
            SqlParams[30].Value = inpOrder.IDRootCurrency;
            SqlParams[31].Value = inpOrder.IDOrderingAccount;
            SqlParams[32].Value = inpOrder.IDAccountPartner;
            SqlParams[33].Value = inpOrder.IDMergingOrder;

            try
            {
                // ExecuteScalar's first column of the first row is cast to int, so the procedure
                // must return the new order ID as an int; a null or non-int result throws and
                // falls into the catch with outOrderID unchanged.
                outOrderID = (int)_MicroCore.DBEngineMod.ExecuteScalar("sp_create_Order", SqlParams);
                
                rtRes = (int)ReturnStates.FINISHED;
            }
            catch (Exception err)
            {
                Misc.Logging.MessageLogRequest LoggingRequest = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();

                LoggingRequest.Description = err.Source;
                LoggingRequest.Message = err.Message;
                LoggingRequest.Priority = 1;
                LoggingRequest.LogFileID = Misc.Logging.LogFileIdentifier.DB_LOG;
                LoggingRequest.RequestType = Misc.Logging.LogRequestType.ERROR_LOG;

                _MicroCore.LogObjectMod.WriteMessage(LoggingRequest);

                // Logging mirrors GetOrderISObjectID, so an insert failure is visible only as
                // SQL_QUERY_ERROR and a DB_LOG entry.
                rtRes = (int)ReturnStates.SQL_QUERY_ERROR;
            }
            return rtRes;
		}


        /// <summary>
		/// Issues a function class supply fulfilling the specifications of
		/// the selected currency.
        /// </summary>
		/// <param name="outFunctionClassID">Function class ID.</param>
		/// <returns>Result state of method.</returns>
        private int IssueOrderSupplyFCID(ref int outFunctionClassID)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }


        /// <summary>
        /// Writes the refusal reason as an order log message.
        /// </summary>
        /// <param name="inpOrderID">Order to which the refusal reason is to be issued.</param>
        /// <param name="inpRefusalReason">Refusal reason.</param>
        /// <param name="inpSessionID">Session ID.</param>
		/// <param name="outLoggedRequest">Logged request.</param>
		/// <returns>Result state of method.</returns>
        private int IssueOrderLogEntry(int inpOrderID, string inpRefusalReason, int inpSessionID, ref LoggedRequest outLoggedRequest)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }


        private int SplitOrderData(OrderData inpOrderData, ref ISObjectData outISObjectData, ref OrderAttributes outOrder)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }




		/// <summary>
		/// Loads order data from the database according to given personal data holder.
		/// </summary>
		/// <param name="idPersonalDataholder">PersonalDataHolder ID</param>
		/// <param name="group">The user Group of accounts to rerieve</param>
		/// <param name="outOrderData">Out object BaseData</param>
		/// <param name="ProcedureName">Name of stored procedure</param>
		/// <param name="useEncryption">Whether we're using encryption of any kind</param>
		/// <param name="keyName">Certificate alias</param>
		/// <returns>Result state of method</returns>
		public RESULT_STATE ReadOrderByPersonalDataHolder(int idPersonalDataholder, 
			                                              int group, 
                                                          ref BaseData outOrderData,
		                                                  string ProcedureName,
                                                          bool useEncryption,
		                                                  string keyName)
		{
			RESULT_STATE rtRes = RESULT_STATE.INITIALIZED;
			
			// The last parameter takes keyName directly from its constructor; the first three get
			// their values by index below.
			SqlParameter[] SqlParams = {
				new SqlParameter("@intIDPersonalDataHolder", DbType.AnsiStringFixedLength),
                new SqlParameter("@intGroup", DbType.Int32),
                new SqlParameter("@bitEncryptData", DbType.Boolean),
				new SqlParameter("@strKeyName", keyName)
			};

			SqlParams[0].Value = idPersonalDataholder;
            SqlParams[1].Value = group;
            // useEncryption is forwarded as a Boolean, so the procedure receives the flag together
            // with the key name in the same call.
            SqlParams[2].Value = useEncryption;
			
			SqlDataReader SqlDR = null;
			try
            {
                // The typed-parameter variant is called with CommandType.StoredProcedure, and
                // ProcedureName is passed as both the first and the last argument.
                SqlDR = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(ProcedureName, CommandType.StoredProcedure, ProcedureName, SqlParams);
				if (SqlDR.Read())
				{
					// As in the payment readers, only the first row is copied, and the column
					// mapping is built only when the copy reports FINISHED.
					rtRes = AssignObjectSQLData(ref outOrderData, SqlDR);
					if (rtRes == RESULT_STATE.FINISHED) CreateColumnMapping(SqlDR, ref outOrderData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					// No row yields ACCOUNTNOTFOUND here, not DBITEMNOTEXISTS as in the payment
					// readers, so callers must check for this different state.
					rtRes = RESULT_STATE.ACCOUNTNOTFOUND;
				}
			}
			catch(Exception err)
			{
				// The exception is logged and swallowed, so an encryption or key problem raised by
				// the procedure reaches the caller only as SQL_QUERY_ERROR.
				_MicroCore.WriteError(err, 1);
				rtRes = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				// The reader is closed in finally, so it is released after a row, after an empty
				// result and after an exception.
				if (SqlDR != null) SqlDR.Close();
			}
			
			return rtRes;
		}

		#endregion TRUE_FALSE methods

		#endregion MicroCore methods
	}
}
