using System;
using System.Data.SqlClient;
using System.Data;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	/// <summary>
	/// Modul sloužící ke správě uzlů.
	/// </summary>
	public class NestModule : BaseModule
	{
		#region Constructors
		/// <summary>
		/// Základní konstruktor
		/// </summary>
		/// <param name="inMicroCoreModule">Modul MicroCore, ve kterem je BaseModule spousten</param>
		public NestModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		#endregion

		#region Find Methods
		/// <summary>
		/// Metoda provede identifikaci podle jonuce
		/// </summary>
		/// <param name="inpIdentity">Jméno uzlu podle kterého má metoda vyhledat.</param>
		/// <param name="outNestData">Data vyhledaného uzlu.</param>
		/// <param name="ProcedureName">Název procedury, která má vyhledat uzel</param>
		/// <returns>RESULT_STATE:FINISHED - pokud se vše provede bez chyby, RESULT_STATE:DBITEMNOTEXIST -pokud záznam v databázi neexistuje,
		/// RESULT_STATE:SQLQUERYERROR - pokud při komunikaci s databázi nastane chyba</returns>
		public RESULT_STATE ReadNestDataByIdentify(string inpIdentity, ref BaseData outNestData, string ProcedureName)
		{
			// TextID is sent as fixed-length ANSI text. Only the first matching row is read, and
			// column mapping is built only when that row was assigned.
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] myParams = new SqlParameter[1];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@strTextID", System.Data.DbType.AnsiStringFixedLength);
			myParams[0].Value = inpIdentity;
			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);
				if (locReader.Read())
				{
					result = AssignObjectSQLData(ref outNestData, locReader);
					if (result == RESULT_STATE.FINISHED) CreateColumnMapping(locReader, ref outNestData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					result = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				// Any exception, including one from the mapping step, is logged and ends as
				// SQL_QUERY_ERROR.
				_MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				result = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (locReader != null)
				{
					locReader.Close();
				}
			}
			return result;
		}
		#endregion
	}
}
