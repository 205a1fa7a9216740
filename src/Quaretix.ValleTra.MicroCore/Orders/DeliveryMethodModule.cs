using System;
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore.Orders
{
    /// <summary>
    /// Reads DeliveryMethod data through the shared MicroCore's database engine and logs failures
    /// through its log module.
    /// </summary>
    public class DeliveryMethodModule : BaseModule
	{
		#region Constructor - destructor

        public DeliveryMethodModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }

		#endregion Constructor - destructor

		#region MicroCore methods

        /// <summary>
        /// Reads information about related IS Object from DeliveryMethod table
        /// </summary>
        /// <param name="inpDeliveryMethodID">Method ID</param>
        /// <param name="outISObjectID">IS Object ID</param>
		/// <returns>Returns result state of method</returns>
        public int ReadDeliveryMethodISObjectID(int inpDeliveryMethodID, ref int outISObjectID)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            // This public entry only delegates; the result state comes from
            // GetDeliveryMethodISObjectID.
            rtRes = GetDeliveryMethodISObjectID(inpDeliveryMethodID, ref outISObjectID);

            return rtRes;
        }

        /// <summary>
        /// Reads information about related IS Object from DeliveryMethod table
        /// </summary>
        /// <param name="inpDeliveryMethodID">Method ID</param>
        /// <param name="outISObjectID">IS Object ID</param>
		/// <returns>Returns result state of method</returns>
        private int GetDeliveryMethodISObjectID(int inpDeliveryMethodID, ref int outISObjectID)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;
            // sp_read_DeliveryMethod gets its only parameter, the method ID, here.
            SqlParameter[] SqlParams = new SqlParameter[] { new SqlParameter("@ID_delivery_method", inpDeliveryMethodID) };

            try
            {
                SqlDataReader SqlDR = _MicroCore.DBEngineMod.ExecuteReader("sp_read_DeliveryMethod", SqlParams);

                // When no row comes back, outISObjectID keeps the caller's value and the method
                // still reports FINISHED.
                if (SqlDR.Read())
                    outISObjectID = (int)SqlDR["IDISObject"];
                SqlDR.Close();
                // FINISHED means only that the query ran; it does not mean a row was found.
                rtRes = (int)ReturnStates.FINISHED;
            }
            catch (Exception err)
            {
                // Every exception, not only SQL ones, is logged to the DB log and returned as
                // SQL_QUERY_ERROR instead of being rethrown.
                Misc.Logging.MessageLogRequest LoggingRequest = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();

                // Only Source and Message are kept in the log; the stack trace is dropped.
                LoggingRequest.Description = err.Source;
                LoggingRequest.Message = err.Message;
                LoggingRequest.Priority = 1;
                LoggingRequest.LogFileID = Misc.Logging.LogFileIdentifier.DB_LOG;
                LoggingRequest.RequestType = Misc.Logging.LogRequestType.ERROR_LOG;

                _MicroCore.LogObjectMod.WriteMessage(LoggingRequest);

                rtRes = (int)ReturnStates.SQL_QUERY_ERROR;
            }
            return rtRes;
        }




        /// <summary>
        /// Reads the lang dependant id of method
        /// </summary>
        /// <param name="inpDeliveryMethodID">Method ID</param>
        /// <param name="outLangDependantID">Lang dependant ID</param>
		/// <returns>Returns result state of method</returns>
        private int ReadDeliveryMethodLangDependantID(int inpDeliveryMethodID, ref int outLangDependantID)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            rtRes = GetDeliveryMethodLangDependantID(inpDeliveryMethodID, ref outLangDependantID);

            return rtRes;
        }

        /// <summary>
        /// Reads the lang dependant id of method
        /// </summary>
        /// <param name="inpDeliveryMethodID">Method ID</param>
        /// <param name="outLangDependantID">Lang dependant ID</param>
		/// <returns>Returns result state of method</returns>
        private int GetDeliveryMethodLangDependantID(int inpDeliveryMethodID, ref int outLangDependantID)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;
            SqlParameter[] SqlParams = new SqlParameter[] { };

            try
            {
                SqlDataReader SqlDR = _MicroCore.DBEngineMod.ExecuteReader("sp_read_DeliveryMethod", SqlParams);


                SqlDR.Close();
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

                rtRes = (int)ReturnStates.SQL_QUERY_ERROR;
            }
            return rtRes;
        }


		/// <summary>
		/// Stores DeliveryMethod
		/// </summary>
		/// <param name="inpDeliveryMethod">DeliveryMethod</param>
		/// <param name="inpISObjectID">IS Object ID</param>
		/// <param name="inpLangDependantID">Lang dependant ID</param>
		/// <param name="outDeliveryMethodID">DeliveryMethod ID</param>
		/// <returns>result state of method</returns>
        private int StoreDeliveryMethod(DeliveryMethodAttributes inpDeliveryMethod, int inpISObjectID, int inpLangDependantID, ref int outDeliveryMethodID)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        /// <summary>
		/// Creates a delivery method.
        /// </summary>
        /// <param name="inpDeliveryMethodData">Delivery method's data.</param>
		/// <param name="inpSessionID">Session ID.</param>
		/// <param name="outDeliveryMethodID">Created delivery method ID.</param>
		/// <param name="outISObjectID">Created ISObject ID.</param>
		/// <param name="outLangDependantID">Created lang dependant object ID.</param>
		/// <param name="outRefusalReason">Refusal reason.</param>
		/// <returns>Result state of method.</returns>
        private int CreateDeliveryMethodRequest(DeliveryMethodData inpDeliveryMethodData,
		                                       int inpSessionID,
		                                       ref int outDeliveryMethodID,
		                                       ref int outISObjectID,
		                                       ref int outLangDependantID,
		                                       ref string outRefusalReason)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;
		
			return rtRes;
        }

        /// <summary>
		/// Deletes a delivery method.
        /// </summary>
		/// <returns>Result state of method.</returns>
        private int DeleteDeliveryMethodRequest()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }


        private int SplitDeliveryMethodData(DeliveryMethodData inpDeliveryMethodData, ref DeliveryMethodAttributes outDeliveryMethod, ref ISObjectData outISObjectData, ref LangDependantData outLangDependantData)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        #endregion MicroCore methods
    }
}
