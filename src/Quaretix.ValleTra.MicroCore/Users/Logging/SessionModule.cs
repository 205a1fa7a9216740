/*
 * Reads user sessions for other modules, looking in the cache before the database.
 * ReadSessionOwnerAccountID tries the cache entry for the session ID first. On a miss it calls
 * ReadSession, which goes through GetSession to the stored procedure sp_read_Session. GetSession
 * fills the caller's SessionAttributes object and adds it to the cache for 30 minutes, so repeated
 * lookups of the same session skip the database until the entry expires.
 */
using System;
using System.Data.SqlClient;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Logging
{
    /// <summary>
    /// Datove atributy pro informace o session
    /// </summary>
    public class SessionAttributes : BaseAttributes
    {
        public int IDSession;
        public DateTime LoggedIn;
        public DateTime LoggedOut;
        /// <summary>
        /// GetSession does not fill Active, so objects read through it keep this default of false.
        /// </summary>
        public bool Active = false;
        public int IDAccount;

        public override int GetPrimaryKey()
        {
            return IDSession;
        }

        public override void SetPrimaryKey(int Value)
        {
            IDSession = Value;
        }
    }

    /// <summary>
    /// Subsystem modul oparatv se SessionTable
    /// </summary>
    public class SessionModule : BaseModule
    {
        #region Konstruktory
        /// <summary>
        /// Defaultni konstuktor
        /// </summary>
        /// <param name="inMicroCoreModule"></param>
        public SessionModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }
        #endregion

        #region Verejne metody
        /// <summary>
        /// Outlet function, reads only ID Accout from session
        /// </summary>
        /// <param name="inpSessionID"></param>
        /// <param name="outAccountID"></param>
        /// <returns></returns>
        public RESULT_STATE ReadSessionOwnerAccountID(int inpSessionID, ref int outAccountID)
        {
            SessionAttributes session = new SessionAttributes();
            RESULT_STATE operationResult = RESULT_STATE.INITIALIZED;

            // The session ID serves as the key twice, once as text and once as a number, with
            // zeros in the other key slots; these match the arguments used by the Add call in
            // GetSession, so sessions cached there are found here.
            object o = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreSession, inpSessionID.ToString(), 0, 0, 0, 0, inpSessionID);

            // Anything under this key that is not a SessionAttributes counts as a miss and falls
            // through to the database read.
            if (o != null && o is SessionAttributes)
            {
                outAccountID = ((SessionAttributes)o).IDAccount;

                operationResult = RESULT_STATE.FINISHED;
            }
            else
            {
                // The database read also caches the session, so the next call for the same ID
                // takes the cache branch above.
                operationResult = ReadSession(inpSessionID, ref session);
                // outAccountID keeps the caller's value unless the read finished, so callers must
                // check the returned state before using it.
                if (operationResult == RESULT_STATE.FINISHED)
                    GetSessionOwnerAccountID(session, out outAccountID);
            }

            return operationResult;

        }

        /// <summary>
        /// Outlet function
        /// </summary>
        /// <param name="inpSessionID"></param>
        /// <param name="outSession"></param>
        /// <returns></returns>
        public RESULT_STATE ReadSession(int inpSessionID, ref SessionAttributes outSession)
        {
            return GetSession(inpSessionID, ref outSession);
        }
        #endregion

        #region Privatni metody
        /// <summary>
        /// Sql query to read session from SessionTable
        /// </summary>
        /// <param name="inpSessionID"></param>
        /// <param name="outSession"></param>
        /// <returns></returns>
        private RESULT_STATE GetSession(int inpSessionID, ref SessionAttributes outSession)
        {
            RESULT_STATE operationResult = RESULT_STATE.INITIALIZED;
            SqlParameter[] paramArray = new SqlParameter[1];
            paramArray[0] = new SqlParameter("@inpIDSession", System.Data.DbType.Int32);
            paramArray[0].Value = inpSessionID;

            SqlDataReader dr = null;

            try
            {
                // The procedure takes the single parameter @inpIDSession.
                dr = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Session", paramArray);
                // Only the first row is read. No row yields SQL_QUERY_ERROR, the same result as an
                // exception, so callers cannot tell a missing session from a failed query.
                if (dr.Read())
                {
                    outSession.IDSession = dr.GetInt32(dr.GetOrdinal("intIDSession"));
                    outSession.LoggedIn = dr.GetDateTime(dr.GetOrdinal("datLoggedIn"));
                    // A NULL logout time, as for a session that is still open, becomes
                    // DBEngine.DATETIME_NULL_VALUE instead of throwing.
                    outSession.LoggedOut = (dr.IsDBNull(dr.GetOrdinal("datLoggedOut")) == true) ? DBEngine.DATETIME_NULL_VALUE : dr.GetDateTime(dr.GetOrdinal("datLoggedOut"));
                    outSession.IDAccount = dr.GetInt32(dr.GetOrdinal("intIDAccount"));

                    // The entry expires 30 minutes after this read. It is keyed by IDSession as
                    // read from the row, not by the requested ID.
                    _MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreSession, outSession.IDSession.ToString(), outSession, 0, 0, 0, 0, outSession.IDSession, 1, DateTime.Now.AddMinutes(30));

                    operationResult = RESULT_STATE.FINISHED;
                }
                else
                    operationResult = RESULT_STATE.SQL_QUERY_ERROR;
            }
            catch (Exception e)
            {
                // Exceptions, including missing columns, are logged here and turned into
                // SQL_QUERY_ERROR instead of being rethrown.
                _MicroCore.WriteError(e, 2);
                operationResult = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                // The reader is closed on every path, including failures, as long as ExecuteReader
                // returned one.
                if (dr != null) dr.Close();
            }
            return operationResult;
        }

        /// <summary>
        /// Returns ID's of owner account
        /// </summary>
        /// <param name="inpSession"></param>
        /// <param name="outAccountID"></param>
        /// <returns></returns>
        private RESULT_STATE GetSessionOwnerAccountID(SessionAttributes inpSession, out int outAccountID)
        {
            // Copies IDAccount and always reports FINISHED; ReadSessionOwnerAccountID ignores this
            // return value.
            outAccountID = (inpSession.IDAccount);
            return RESULT_STATE.FINISHED;
        }
        #endregion
    }
}
