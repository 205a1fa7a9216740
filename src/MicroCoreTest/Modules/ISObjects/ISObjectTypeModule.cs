using System;
using System.Data.SqlClient;
using System.Data;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	/// <summary>
	/// Modul pro práci s ISObject bez specifikace typu
	/// </summary>
	public class ISObjectTypeModule : BaseModule
	{
		#region Constructor
		public ISObjectTypeModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		#endregion

		#region Helping methods
		private int CreateISObjectType()
		{
			int result = 0;
			return result;
		}

		private int StoreISObjectType()
		{
			int result = 0;
			return result;
		}
		#endregion

		#region Request Methods
		public int UpdateISObjectTypeRequest(ISObjectTypeData inpISObjectTypeData, int inpISObjectTypeID, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason)
		{
			int result = 0;
			return result;
		}
		#endregion

		#region Read Methods
		/// <summary>
		/// Metoda vyhledá ISObjecttype podle jména
		/// </summary>
		/// <param name="inpName">Jmeno ISObjektu</param>
		/// <param name="outData">Výstup je data načteného ISObjektu</param>
		/// <param name="ProcedureName">Jméno sql procedúry</param>
		/// <returns>
		/// 10000: INITIALIZED
		/// 10001: FINISHED
		/// 10501: SQLQUERYERROR
		/// 20001: DBITEMNOTEXISTS
		/// </returns>
		/// <remarks>
		/// Tato metoda je specifická pro ISObjektyTable a AccessObjectTable, takže je implementace ponechaná zde, pro ostatní objekty bude použita ISObjectů
		/// </remarks>
		public RESULT_STATE ReadISObjectTypeByname(string inpName, ref BaseData outData, string ProcedureName)
		{
			RESULT_STATE result = RESULT_STATE.INITIALIZED;
			SqlParameter[] myParams = new SqlParameter[1];
			myParams[0] = new System.Data.SqlClient.SqlParameter("@strName", System.Data.DbType.AnsiStringFixedLength);
			myParams[0].Value = inpName;
			SqlDataReader locReader = null;
			try
			{
				locReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, myParams);
				if (locReader.Read())
				{
					result = AssignObjectSQLData(ref outData, locReader);
                    if (result == RESULT_STATE.FINISHED) CreateColumnMapping(locReader, ref outData.Data.ColumnMapping, ProcedureName.ToLower());
				}
				else
				{
					result = RESULT_STATE.DBITEMNOTEXISTS;
				}
			}
			catch (Exception e)
			{
				_MicroCore.WriteError(e, 1);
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

		private int SplitISObjectTypeData(ISObjectTypeData inpISObjectTypeData, ref ISObjectTypeAttributes outISObjectType)
		{
			int result = 0;
			return result;
		}
		#endregion
	}
}
