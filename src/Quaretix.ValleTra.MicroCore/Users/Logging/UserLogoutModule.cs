/*
 * Handles a user logout. UserLogoutRequest first marks the session inactive with the stored
 * procedure sp_update_Session_DeActive. It then passes a LoggedRequest through UserLogoutLogEntry
 * and stores it with LoggedRequest.StoreLoggedRequestData. The caller receives only the result of
 * the deactivation step.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Logging
{
    /// <summary>
    /// Subsystem class for logging user logout event
    /// </summary>
    public class UserLogoutModule : BaseModule
    {
        public UserLogoutModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }

        #region Verejne metody
        /// <summary>
        /// Verifying and closing user session
        /// </summary>
        /// <param name="inpSessionID"></param>
        /// <returns></returns>
        public RESULT_STATE UserLogoutRequest(int inpSessionID)
        {
            LoggedRequest logRequest = default(LoggedRequest);
            RESULT_STATE operationResult = RESULT_STATE.INITIALIZED;

            // The log steps below run even when this step fails, so a logout attempt is logged
            // either way.
            operationResult = UpdateSessionActiveFlag(inpSessionID);

            UserLogoutLogEntry(inpSessionID, ref logRequest);
            _MicroCore.LoggedRequest.StoreLoggedRequestData(logRequest);

            return operationResult;

        }
        #endregion

        #region Privatni metody

        /// <summary>
        /// Deactivates the session in SessionTable
        /// </summary>
        /// <param name="inpSessionID"></param>
        /// <returns></returns>
        private RESULT_STATE UpdateSessionActiveFlag(int inpSessionID)
        {
            RESULT_STATE operationResult = RESULT_STATE.INITIALIZED;
            try
            {
                SqlParameter prmSessionID = new SqlParameter("@IDSession", SqlDbType.Int);
                prmSessionID.Value = inpSessionID;

                // The return value of the call is not checked, so FINISHED means only that no
                // exception was thrown, not that a matching session row was changed.
                _MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_Session_DeActive", new SqlParameter[] { prmSessionID });

                operationResult = RESULT_STATE.FINISHED;
            }
            catch (Exception e)
            {
                // Exceptions are logged and mapped to SQL_QUERY_ERROR, which UserLogoutRequest
                // returns to its caller.
                _MicroCore.WriteError(e, 2);
                operationResult = RESULT_STATE.SQL_QUERY_ERROR;
            }
            return operationResult;
        }
        /// <summary>
        /// New Logout log entry for registered user
        /// </summary>
        /// <param name="inpSessionID"></param>
        /// <param name="outLoggedRequest"></param>
        /// <returns></returns>
        private int UserLogoutLogEntry(int inpSessionID, ref LoggedRequest outLoggedRequest)
        {
            // Returns INITIALIZED and leaves outLoggedRequest as it was passed in.
            int operationResult = (int)RESULT_STATE.INITIALIZED;
            return operationResult;
        }

        #endregion
    }
}
