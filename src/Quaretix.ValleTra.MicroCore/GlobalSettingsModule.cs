using System;
using System.Data.SqlClient;
using System.Data;
using Quaretix.ValleTra.Misc.Cache;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore
{
    /// <summary>
    /// Modul zabyvajici se druhy nastaveni (global settings) programu
    /// </summary>
    public class GlobalSettingsModule : BaseModule
	{
		#region constructor
		public GlobalSettingsModule(MicroCoreModule inMicroCoreModule)
			: base(inMicroCoreModule)
		{
		}
		#endregion

		/// <summary>
		/// Vraci hodnotu jedne polozky nastaveni
		/// </summary>
		/// <param name="outSettingData">Vystupni data pokud je Finished</param>
		/// <param name="ProcedureName">Jmeno procedere v db</param>
		public RESULT_STATE ReadSettingByKey(String inpSection, String inpSubSection, String inpKey, ref BaseData outSettingData, String ProcedureName)
		{
			RESULT_STATE m_Result = RESULT_STATE.INITIALIZED;

			// Parameter SqlParameter pro DbAdapter
            SqlParameter[] m_SqlParameterParams = new SqlParameter[3];
            // Sent as fixed-length ANSI strings.
            m_SqlParameterParams[0] = new SqlParameter("@strSection", DbType.AnsiStringFixedLength);
            m_SqlParameterParams[0].Value = inpSection;
            m_SqlParameterParams[1] = new SqlParameter("@strSubSection", DbType.AnsiStringFixedLength);
            m_SqlParameterParams[1].Value = inpSubSection;
            m_SqlParameterParams[2] = new SqlParameter("@strKeyName", DbType.AnsiStringFixedLength);
			m_SqlParameterParams[2].Value = inpKey;

			SqlDataReader m_SqlDataReader = null;

			try
			{
				//Ziskani dat ze SQL databaze
				m_SqlDataReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, m_SqlParameterParams);

				// No row means DBITEMNOTEXISTS, and outSettingData is left as it was passed in.
				if (m_SqlDataReader.Read())
				{
					m_Result = AssignObjectSQLData(ref outSettingData, m_SqlDataReader);
					if (m_Result == RESULT_STATE.FINISHED)
						CreateColumnMapping(m_SqlDataReader, ref outSettingData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					m_Result = RESULT_STATE.DBITEMNOTEXISTS; //DBITEMNOTEXISTS
				}
			}
			catch (Exception excp)
			{
				_MicroCore.WriteError(excp, (int)TracePrior.TP_Normal);
				m_Result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				// Runs on every path, so the reader is closed whether or not the read or mapping
				// step throws.
				if (m_SqlDataReader != null)
					m_SqlDataReader.Close();
			}
			return m_Result;
		}

		/// <summary>
		/// Vraci hodnotu jedne sekce nastaveni
		/// </summary>
		/// <param name="outSettingData">Vystupni data pokud je Finished</param>
		/// <param name="ProcedureName">Jmeno procedere v db</param>
        public RESULT_STATE ReadSectionByName(String inpSection, ref BaseData outSettingData, String ProcedureName)
		{
			RESULT_STATE m_Result = RESULT_STATE.INITIALIZED;

			// Parameter SqlParameter pro DbAdapter
			SqlParameter[] m_SqlParameterParams = new SqlParameter[1];
            m_SqlParameterParams[0] = new SqlParameter("@strSection", DbType.AnsiStringFixedLength);
            m_SqlParameterParams[0].Value = inpSection;
            
			SqlDataReader m_SqlDataReader = null;

			try
			{
				//Ziskani dat ze SQL databaze
				m_SqlDataReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, m_SqlParameterParams);

				if (m_SqlDataReader.Read())
				{
					m_Result = AssignObjectSQLData(ref outSettingData, m_SqlDataReader);
					if (m_Result == RESULT_STATE.FINISHED)
						CreateColumnMapping(m_SqlDataReader, ref outSettingData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					m_Result = RESULT_STATE.DBITEMNOTEXISTS; //DBITEMNOTEXISTS
				}
			}
			catch (Exception excp)
			{
				_MicroCore.WriteError(excp, (int)TracePrior.TP_Normal);
				m_Result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (m_SqlDataReader != null)
					m_SqlDataReader.Close();
			}
			return m_Result;
		}

        /// <summary>
		/// Vraci hodnotu jedne sub sekce nastaveni
		/// </summary>
		/// <param name="outSettingData">Vystupni data pokud je Finished</param>
		/// <param name="ProcedureName">Jmeno procedere v db</param>
        public RESULT_STATE ReadSubSectionByName(String inpSection, String inpSubSection, ref BaseData outSettingData, String ProcedureName)
		{
			RESULT_STATE m_Result = RESULT_STATE.INITIALIZED;

			// Parameter SqlParameter pro DbAdapter
			SqlParameter[] m_SqlParameterParams = new SqlParameter[2];
            m_SqlParameterParams[0] = new SqlParameter("@strSection", DbType.AnsiStringFixedLength);
            m_SqlParameterParams[0].Value = inpSection;
            m_SqlParameterParams[1] = new SqlParameter("@strSubSection", DbType.AnsiStringFixedLength);
            m_SqlParameterParams[1].Value = inpSubSection;
            
			SqlDataReader m_SqlDataReader = null;

			try
			{
				//Ziskani dat ze SQL databaze
				m_SqlDataReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, m_SqlParameterParams);

				if (m_SqlDataReader.Read())
				{
					m_Result = AssignObjectSQLData(ref outSettingData, m_SqlDataReader);
					if (m_Result == RESULT_STATE.FINISHED)
						CreateColumnMapping(m_SqlDataReader, ref outSettingData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					m_Result = RESULT_STATE.DBITEMNOTEXISTS; //DBITEMNOTEXISTS
				}
			}
			catch (Exception excp)
			{
				_MicroCore.WriteError(excp, (int)TracePrior.TP_Normal);
				m_Result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (m_SqlDataReader != null)
					m_SqlDataReader.Close();
			}
			return m_Result;
		}
		

        /// <summary>
		/// Vraci typ skupiny ku ktere se prirazuje cenik pri synchronizaci 
		/// </summary>
		/// <param name="outAccountGroupType">identifikator druhu skupiny</param>
		public Int32 ReadAccountGroupTypeForPriceListSupply(ref Int16 outAccountGroupType)
		{
			Int32 m_Result = 0;

			m_Result = GetAccountGroupTypeForPriceListSupply(ref outAccountGroupType);

			return m_Result;
		}
		/// <summary>
		/// Interni uloziste pro ulozeni typu skupiny ku ktere se prirazuje cenik pri synchronizaci 
		/// </summary>
		/// <param name="outAccountGroupType">outAccountGroupType je identifikator druhu skupiny</param>
		private Int32 GetAccountGroupTypeForPriceListSupply(ref Int16 outAccountGroupType)
		{
			Int32 m_Result = 0;
			BaseData setting = null;
			// The result is a RESULT_STATE cast to Int32. Callers compare it against
			// (Int32)RESULT_STATE.FINISHED.
			m_Result = (Int32)ReadSettingByKey("Catalogue", "PriceList", "AccountGroupTypeForPriceListSupply", ref setting, "sp_read_SettingByKey");
			if (m_Result == (Int32)RESULT_STATE.FINISHED)
				outAccountGroupType = Convert.ToInt16(setting.Data[setting.Data.ColumnMapping["value"]]);
			return m_Result;
		}

        /// <summary>
		/// Vraci globalni vychozi cenik
		/// </summary>
		/// <param name="outPriceListID">identifikator ceniku</param>
		public Int32 ReadGlobalDefaultPriceList(ref Int32 outPriceListID)
		{
			Int32 m_Result = 0;

			m_Result = GetGlobalDefaultPriceList(ref outPriceListID);

			return m_Result;
		}

        private Int32 GetGlobalDefaultPriceList(ref Int32 outPriceListID)
		{
			Int32 m_Result = 0;
			BaseData setting = null;
			m_Result = (Int32)ReadSettingByKey("Catalogue", "PriceList", "GlobalDefaultPriceList", ref setting, "sp_read_SettingByKey");
			if (m_Result == (Int32)RESULT_STATE.FINISHED)
				outPriceListID = Convert.ToInt32(setting.Data[setting.Data.ColumnMapping["value"]]);
			return m_Result;
		}
	}
}
