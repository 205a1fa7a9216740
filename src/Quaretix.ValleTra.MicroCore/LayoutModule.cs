/*
 * Looks up single layout records (page, image and user-text identifiers, tags, template usage
 * types and profiles) by running a stored procedure whose name the caller supplies, with one
 * lookup parameter. Each read method takes only the first returned row and copies it into the
 * caller's BaseData with the inherited AssignObjectSQLData. Only if that copy reports FINISHED
 * does it build the column mapping under the lowercased procedure name. A missing row yields a
 * kind-specific not-found code, and any exception goes to the core's WriteError and comes back as
 * SQL_QUERY_ERROR. The reader is closed in finally on every path.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore 
{
	/// <summary>
	/// Means for reading layout identifiers
	/// </summary>
	public class LayoutModule : Bases.ISObjectModule
	{
		public LayoutModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule) {;}

		#region read PageIdents
        /// <summary>
        /// Reads PageIdent by his name
        /// </summary>
        /// <param name="inpPageIdentName">Name of requested PageIdent</param>
        /// <param name="outPageIdentData">(OUT) Resulting PageIdent data</param>
        /// <param name="ProcedureName">Name of procedure</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadPageIdentByName(string inpPageIdentName, ref BaseData outPageIdentData, string ProcedureName)
        {
            // INITIALIZED is only a starting value; each path below assigns a new one before the
            // return.
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;

            //parameters
            SqlParameter[] prms = { new SqlParameter("@pageidentname", DbType.AnsiStringFixedLength) };
            // The name is bound unchanged, with no trimming or case folding in this method.
            prms[0].Value = inpPageIdentName;

            SqlDataReader reader = null;
            try
            {
                // The procedure is chosen by the caller, so this method serves any procedure that
                // accepts @pageidentname and returns a page ident row.
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                // Only the first row counts; if several page idents match, the rest are ignored.
                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outPageIdentData, reader);
                    // When the copy returns anything other than FINISHED, that status is returned
                    // and no mapping is built.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outPageIdentData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.PAGEIDENTNOTFOUND;

            }
            catch (Exception e)
            {
                // Logged at normal priority; WriteError also stores the exception as the core's
                // LastError and LastException.
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                // The null check covers the case where ExecuteReader itself threw and no reader
                // was ever assigned.
                if(reader != null) reader.Close();
            }
            return rState;
        }

        /// <summary>
        /// Reads PageIdent by his default bit
        /// </summary>
        /// <param name="inpDefaultBit">Requested PageIdent's default bit</param>
        /// <param name="outPageIdentData">(OUT) Resulting PageIdent data</param>
        /// <param name="ProcedureName">Name of procedure</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadPageIdentByDefaultBit(bool inpDefaultBit, ref BaseData outPageIdentData, string ProcedureName)
        {
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;

            //parameters
            SqlParameter[] prms ={ new SqlParameter("@defaultbit", DbType.AnsiStringFixedLength) };

            // The flag goes in as a bool value, and the first row the procedure returns for it
            // becomes the result.
            prms[0].Value = inpDefaultBit;

            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                // An empty result for the flag reports PAGEIDENTNOTFOUND, the same code the name
                // lookup uses.
                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outPageIdentData, reader);
                    // The mapping is keyed on this procedure's own name, so the default-bit and
                    // by-name lookups register separate mappings when they use different
                    // procedures.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outPageIdentData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.PAGEIDENTNOTFOUND;

            }
            catch (Exception e)
            {
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                if(reader != null) reader.Close();
            }
            return rState;
        }
        #endregion read PageIdents

        #region read ImageIdents
        /// <summary>
        /// Reads ImageIdent by his name
        /// </summary>
        /// <param name="inpImageIdentName">Name of requested ImageIdent</param>
        /// <param name="outImageIdentData">(OUT) Resulting ImageIdent data</param>
        /// <param name="ProcedureName">Name of procedure</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadImageIdentByName(string inpImageIdentName, ref BaseData outImageIdentData, string ProcedureName)
        {
            // The image lookup follows the page lookup step for step, but reports
            // IMAGEIDENTNOTFOUND when no row comes back.
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;

            //parameters
            SqlParameter[] prms = { new SqlParameter("@imageidentname", DbType.AnsiStringFixedLength) };
            // The image ident name is bound exactly as given.
            prms[0].Value = inpImageIdentName;

            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                // A second matching image row is never read.
                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outImageIdentData, reader);
                    // Mapping happens only after a FINISHED copy, using the lowercased procedure
                    // name.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outImageIdentData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.IMAGEIDENTNOTFOUND;

            }
            catch (Exception e)
            {
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                // The reader is closed here whether the lookup succeeded, found nothing or threw.
                if(reader != null) reader.Close();
            }
            return rState;
        }
        #endregion

        #region read UserTextIdents
        /// <summary>
        /// Gets UserTextIdent attributes from database
        /// </summary>
        /// <param name="inpUserTextIdent">Name of requested UserTextIdent</param>
        /// <param name="outUserTextIdentData">(OUT) Resulting attributes</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadUserTextByIdent(string inpUserTextIdent, ref BaseData outUserTextIdentData, string ProcedureName)
        {
            // The user-text lookup starts from INITIALIZED like the others, and each path below
            // replaces that value.
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;
            SqlParameter[] prms ={
				new SqlParameter("@strUserTextIdentifier", DbType.AnsiStringFixedLength)};

            // The identifier string goes into @strUserTextIdentifier unchanged.
            prms[0].Value = inpUserTextIdent;

            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                // Unlike the other lookups here, a missing user text reports the general
                // DBITEMNOTEXISTS instead of a dedicated not-found code, so callers must test for
                // that value.
                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outUserTextIdentData, reader);
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outUserTextIdentData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.DBITEMNOTEXISTS;

            }
            catch (Exception e)
            {
                // Any exception, including one raised while copying the row, ends here and yields
                // SQL_QUERY_ERROR.
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                if(reader != null) reader.Close();
            }
            return rState;
        }
        #endregion read UserTextIdents

        #region read Tags
        /// <summary>
        /// Reads Tag by his name
        /// </summary>
        /// <param name="inpTagName">Name of requested Tag</param>
        /// <param name="outTagData">(OUT) Resulting Tag data</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadTagByName(string inpTagName, ref BaseData outTagData, string ProcedureName)
        {
            // Tag lookup: first row only, TAGNOTFOUND when the procedure returns nothing.
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;

            //parameters
            SqlParameter[] prms = { new SqlParameter("@tagname", DbType.AnsiStringFixedLength) };

            // The tag name is bound as given, with no normalisation here.
            prms[0].Value = inpTagName;

            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outTagData, reader);
                    // The column mapping is built only after a successful copy of the tag row.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outTagData.Data.ColumnMapping, ProcedureName.ToLower());

                }
                else
                    rState = RESULT_STATE.TAGNOTFOUND;

            }
            catch (Exception e)
            {
                // After logging, the caller sees SQL_QUERY_ERROR instead of an exception.
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                if(reader != null) reader.Close();
            }
            return rState;
        }
        #endregion read Tags

        #region read TemplateUsageTypes
        /// <summary>
        /// Reads TemplateUsageType by his name
        /// </summary>
        /// <param name="inpTemplateUsageTypeName">Name of requested TemplateUsageType</param>
        /// <param name="outTemplateUsageTypeData">(OUT) Resulting TemplateUsageType data</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadTemplateUsageTypeByName(string inpTemplateUsageTypeName, ref BaseData outTemplateUsageTypeData, string ProcedureName)
        {
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;

            //parameters
            SqlParameter[] prms = { new SqlParameter("@strTemplateUsageTypeName", DbType.AnsiStringFixedLength) };

            // The template usage type name fills @strTemplateUsageTypeName unchanged; a missing
            // row yields TEMPLATEUSAGETYPENOTFOUND.
            prms[0].Value = inpTemplateUsageTypeName;

            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outTemplateUsageTypeData, reader);
                    // The mapping uses the lowercased procedure name, as in the other lookups.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outTemplateUsageTypeData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.TEMPLATEUSAGETYPENOTFOUND;

            }
            catch (Exception e)
            {
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                if(reader != null) reader.Close();
            }
            return rState;
        }
        #endregion read TemplateUsageTypes

        #region read Profiles
        /// <summary>
        /// Reads Profile by its default bit
        /// </summary>
        /// <param name="inpDefaultBit">Requested Profile's default bit</param>
        /// <param name="outProfileData">(OUT) Resulting Profile data</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadProfileByDefaultBit(bool inpDefaultBit, ref BaseData outProfileData, string ProcedureName)
        {
            // The profile lookup reports PROFILENOTFOUND when the procedure returns no row for the
            // flag.
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;

            //parameters
            SqlParameter[] prms = { new SqlParameter("@bitIsDefault", inpDefaultBit) };

            // Here the bool is handed to the SqlParameter value constructor, which infers the bit
            // type from it, so no separate Value assignment follows.
            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outProfileData, reader);
                    // The column mapping is built only once the profile row has been copied with
                    // FINISHED.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outProfileData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.PROFILENOTFOUND;

            }
            catch (Exception e)
            {
                _MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                // This finally block closes the reader on every exit, as in the other lookups.
                if(reader != null) reader.Close();
            }
            return rState;
        }
        #endregion read Profiles
	}
}
