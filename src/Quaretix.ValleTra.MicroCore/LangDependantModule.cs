/*
 * Reads and writes language-dependant records through stored procedures on the database engine
 * held by the core module. Reads fill a caller-supplied BaseData from the first returned row.
 * Stores, deletes and attribute additions run a fixed procedure and return a RESULT_STATE value
 * cast to int. Each database call sits in a try block, so callers get an error code instead of an
 * exception; failures are logged either through the core's WriteError or through a log request
 * built in place.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore 
{
	/// <summary>
	/// Means for reading and creating Languages
	/// </summary>
	public class LangDependantModule : BaseModule 
	{
		public LangDependantModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule) {;}

        /// <summary>
        /// Gets langattrs attributes from database
        /// </summary>
        /// <param name="inpIDLanguage">ID of requested language</param>
        /// <param name="inpIDLanguageDependant">ID of requested language dependant object</param>
        /// <param name="outData">(OUT) Resulting attributes</param>
        /// <returns>RESULT_STATE</returns>
        public RESULT_STATE ReadLangAttributes(int inpIDLanguage, int inpIDLanguageDependant, ref BaseData outData, string ProcedureName)
        {
            // rState starts as INITIALIZED and is replaced on each path: by the copy result when a
            // row exists, by DBITEMNOTEXISTS when none does, or by SQL_QUERY_ERROR on any
            // exception.
            RESULT_STATE rState = RESULT_STATE.INITIALIZED;
            SqlParameter[] prms ={
				new SqlParameter("@intIDLanguage", DbType.AnsiStringFixedLength),
                new SqlParameter("@intIDLanguageDependant", DbType.AnsiStringFixedLength) };

            // The IDs go into the parameters in declaration order: index 0 is the language and
            // index 1 the language-dependant object. Swapping them queries the wrong pair.
            prms[0].Value = inpIDLanguage;
            prms[1].Value = inpIDLanguageDependant;

            // Declared outside try so the finally block can reach it; if ExecuteReader throws, it
            // stays null and the null check below skips Close.
            SqlDataReader reader = null;
            try
            {
                reader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, prms);

                // Only the first row is consumed; any further rows returned by the procedure are
                // ignored.
                if (reader.Read())
                {
                    rState = AssignObjectSQLData(ref outData, reader);
                    // The column mapping is built only after the copy reports FINISHED, and the
                    // procedure name is lowercased first, so "SP_Read" and "sp_read" pass the same
                    // name.
                    if (rState == RESULT_STATE.FINISHED) CreateColumnMapping(reader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                    rState = RESULT_STATE.DBITEMNOTEXISTS;

            }
            catch (Exception e)
            {
                // WriteError also records the exception as the core's LastError and LastException.
                _MicroCore.WriteError(e, (int)Quaretix.ValleTra.Misc.Logging.TracePrior.TP_Normal);
                rState = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                // Closing here releases the reader on every path, including when the copy or
                // mapping step throws.
                if(reader != null) reader.Close();
            }
            return rState;
        }

		/// <summary>
		/// Stores new ILanguageDependant data
		/// </summary>
		/// <param name="inpLangDependantData"></param>
		/// <returns></returns>
		public int StoreLanguageDependantData(LangDependantData inpLangDependantData, ref int outLangDependantID)
		{			
			int result = 0;
			//1. Split data 
			LanguageDependantAttributes langDependant = new LanguageDependantAttributes();
			SplitLanguageDependantData(inpLangDependantData, ref langDependant);
			//2. Store language dependant attributes
			result = StoreLanguageDependant(langDependant, ref outLangDependantID);
			return result;
		}


		private int StoreLanguageDependant(LanguageDependantAttributes inpLanguageDependant, ref int outLangDependantID)
		{
			int result = 0;

			SqlParameter[] parameters = new SqlParameter[]{};
			try
			{
				// The procedure takes no parameters and returns the new ID as a scalar.
				// Convert.ToInt32 gives 0 for a null result and throws for DBNull, which lands in
				// the catch. outLangDependantID is assigned only after conversion succeeds, so on
				// failure it keeps the caller's value.
				outLangDependantID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_LanguageDependant", parameters));

				result = (int)RESULT_STATE.FINISHED;
			}
			catch(Exception e)
			{
				// This catch logs directly through LogObjectMod instead of WriteError, so failures
				// here do not update the core's LastError or LastException.
				Quaretix.ValleTra.Misc.Logging.MessageLogRequest logEntry = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();
        
				logEntry.Description = e.Source;
				logEntry.Message = e.Message;
				logEntry.Priority = (int)Quaretix.ValleTra.Misc.Logging.TracePrior.TP_Normal;
				logEntry.LogFileID = Quaretix.ValleTra.Misc.Logging.LogFileIdentifier.DATABASELAYER;
				logEntry.RequestType = Quaretix.ValleTra.Misc.Logging.LogRequestType.REQUEST_AND_SYSTEM;
				_MicroCore.LogObjectMod.WriteMessage(logEntry);
   
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return result;
		}



		/// <summary>
		/// Updates ILanguageDependant data
		/// </summary>
		/// <param name="inpLangDependantData"></param>
		/// <returns></returns>
		public int UpdateLanguageDependantData(LangDependantData inpLangDependantData)
		{			
			int result = 0;
			//1. Split data 
			LanguageDependantAttributes langDependant = new LanguageDependantAttributes();
			SplitLanguageDependantData(inpLangDependantData, ref langDependant);
			//2. Update language dependant attributes
			UpdateLanguageDependant(langDependant);
			return result;
		}


		private int UpdateLanguageDependant(LanguageDependantAttributes inpLanguageDependant)
		{
			int result = 0;
			return result;
		}


		/// <summary>
		/// Deletes ILanguageDependant data
		/// </summary>
		/// <param name="inpLangDependantID"></param>
		/// <returns></returns>
		public int DeleteLanguageDependantData(int inpLangDependantID)
		{			
			int result = 0;
			//Delete language dependant attributes
			result = DeleteLanguageDependant(inpLangDependantID);
			return result;
		}

		private int DeleteLanguageDependant(int inpLangDependantID)
		{
			int result = 0;

			SqlParameter[] parameters = new SqlParameter[]{
				new SqlParameter("@intIDLanguageDependant", SqlDbType.Int)};

			parameters[0].Value = inpLangDependantID;
			try
			{
				// The procedure's return value is not inspected, so deleting an ID that does not
				// exist still reports FINISHED unless the procedure raises an error.
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_LanguageDependant", parameters);

				result = (int)RESULT_STATE.FINISHED;
			}
			catch(Exception e)
			{
				Quaretix.ValleTra.Misc.Logging.MessageLogRequest logEntry = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();
        
				logEntry.Description = e.Source;
				logEntry.Message = e.Message;
				logEntry.Priority = (int)Quaretix.ValleTra.Misc.Logging.TracePrior.TP_Normal;
				logEntry.LogFileID = Quaretix.ValleTra.Misc.Logging.LogFileIdentifier.DATABASELAYER;
				logEntry.RequestType = Quaretix.ValleTra.Misc.Logging.LogRequestType.REQUEST_AND_SYSTEM;
				_MicroCore.LogObjectMod.WriteMessage(logEntry);
   
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return result;
		}


		/// <summary>
		/// Add language attributes to existing language dependant representation
		/// </summary>
		/// <param name="inpLangDependantID"></param>
		/// <param name="inpLanguageAttrs"></param>
		/// <returns></returns>
		public int AddLangAttrsToLangDependant(int inpLangDependantID, LanguageAttrsAttributes inpLanguageAttrs, int inpLanguageID)
		{			
			int result = 0;

			// The language-dependant ID, the attributes and the language ID pass unchanged to
			// StoreLanguageAttrs, and its status is returned as is.
			result = StoreLanguageAttrs(inpLangDependantID, inpLanguageAttrs, inpLanguageID);
			return result;
		}


	
		
		private int StoreLanguageAttrs(int inpLangDependantID, LanguageAttrsAttributes inpLanguageAttrs, int inpLanguageID)
		{
			int result = 0;

			SqlParameter[] parameters = new SqlParameter[]{
				new SqlParameter("@name", 			DbType.AnsiStringFixedLength),
				new SqlParameter("@description", 		DbType.AnsiStringFixedLength),
				new SqlParameter("@intIDLanguageDependant",	SqlDbType.Int),
				new SqlParameter("@intIDLanguage",		SqlDbType.Int)};

			// Name and Description come from the attributes object and the two IDs from the
			// arguments; each value must sit at the index of the parameter name declared above.
			parameters[0].Value = inpLanguageAttrs.Name;
			parameters[1].Value = inpLanguageAttrs.Description;
			parameters[2].Value = inpLangDependantID;
			parameters[3].Value = inpLanguageID;

			try
			{
				// Success only means the call returned without throwing; the result is FINISHED
				// cast to int, or SQL_QUERY_ERROR after logging.
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_create_LanguageAttrs", parameters);

				result = (int)RESULT_STATE.FINISHED;
			}
			catch(Exception e)
			{
				Quaretix.ValleTra.Misc.Logging.MessageLogRequest logEntry = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();
        
				logEntry.Description = e.Source;
				logEntry.Message = e.Message;
				logEntry.Priority = (int)Quaretix.ValleTra.Misc.Logging.TracePrior.TP_Normal;
				logEntry.LogFileID = Quaretix.ValleTra.Misc.Logging.LogFileIdentifier.DATABASELAYER;
				logEntry.RequestType = Quaretix.ValleTra.Misc.Logging.LogRequestType.REQUEST_AND_SYSTEM;
				_MicroCore.LogObjectMod.WriteMessage(logEntry);
   
				result = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return result;
		}




		//------------------------------------------------------------------------------------------------------
		// Privates
		//------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Splits ILanguageDependant data into  lists
		/// </summary>
		/// <param name="inpLangDependantData"></param>
		/// <param name="outLanguageDependant"></param>
		/// <returns></returns>
		private int SplitLanguageDependantData(LangDependantData inpLangDependantData, ref LanguageDependantAttributes outLanguageDependant)
		{
			int result = 0;
			return result;
		}
	}
}
