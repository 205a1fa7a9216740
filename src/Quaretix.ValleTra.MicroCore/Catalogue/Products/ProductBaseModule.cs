/*
 * Writes product base records and their per-language text rows through stored procedures on the
 * shared DBEngine module. Each public method either passes its data or IDs straight through, or
 * first takes the ProductBaseAttributes out of a ProductBaseData wrapper, and then calls a private
 * method that builds SqlParameter arrays. Every database call reports its result as a RESULT_STATE
 * code instead of throwing. On an exception, the source and message are written to the error log
 * file and SQL_QUERY_ERROR is returned.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
	using System;
	using System.Data;
    using System.Data.SqlClient;

    using Quaretix.ValleTra.Misc.Logging;

	/// <summary>
	/// Reaches the database and the logger only through the _MicroCore module passed to the
	/// BaseModule constructor.
	/// </summary>
	public class ProductBaseModule : BaseModule
	{
        public ProductBaseModule(MicroCoreModule inMicroCoreModule) :
            base(inMicroCoreModule)
        {
        }

		/// <summary>
		/// Unwraps the ProductBase member of inpProductBaseData, then inserts it. outProductBaseID
		/// is written only when the insert succeeds, so on failure the caller keeps whatever value
		/// it passed in.
		/// </summary>
		public int StoreProductBaseData(ProductBaseData inpProductBaseData, ref int outProductBaseID)
		{
			// This fresh instance is replaced by SplitProductBaseData, so the values written are
			// those of inpProductBaseData.ProductBase.
			ProductBaseAttributes aProductBase = new ProductBaseAttributes ();
			int aErrorCode = 0;

			SplitProductBaseData (inpProductBaseData, ref aProductBase);
			aErrorCode = StoreProductBase (aProductBase, ref outProductBaseID);

			return aErrorCode;
		}

		/// <summary>
		/// Sends the eight base fields to sp_create_ProductBase and reads the new row's ID from the
		/// scalar result. The (int) cast unboxes, so the procedure must return a boxed Int32. A
		/// null or other-typed result throws, is caught below, and becomes SQL_QUERY_ERROR.
		/// </summary>
		private int StoreProductBase(ProductBaseAttributes inpProductBase, ref int outProductBaseID)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[8];
			// Parameter names must match the procedure's declared parameter names, because the
			// values are bound by name, not by position.
			aParams [0] = new SqlParameter ("@catalogue_number", DbType.AnsiStringFixedLength);
			aParams [0].Value = inpProductBase.CatalogueNumber;
			aParams [1] = new SqlParameter ("@type", DbType.Int16);
			aParams [1].Value = inpProductBase.Type;
			aParams [2] = new SqlParameter ("@kind", DbType.Int16);
			aParams [2].Value = inpProductBase.Kind;
			aParams [3] = new SqlParameter ("@guarantee", DbType.Double);
			aParams [3].Value = inpProductBase.Guarantee;
			aParams [4] = new SqlParameter ("@delivery_time", DbType.Double);
			aParams [4].Value = inpProductBase.DeliveryTime;
			aParams [5] = new SqlParameter ("@pieces_in_package", DbType.Double);
			aParams [5].Value = inpProductBase.PiecesInPackage;
			aParams [6] = new SqlParameter ("@always_separate_pack", DbType.Int16);
			aParams [6].Value = inpProductBase.AlwaysSeparatePack;
			aParams [7] = new SqlParameter ("@all_in_one_pack", DbType.Int16);
			aParams [7].Value = inpProductBase.AllInOnePack;

			try 
			{
				outProductBaseID = (int) _MicroCore.DBEngineMod.ExecuteScalar("sp_create_ProductBase", aParams);
				aErrorCode = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				// Only the exception's Source and Message are logged. The stack trace and the
				// failing procedure name are not recorded.
				MessageLogRequest aMessageLogRequest = new MessageLogRequest();
				aMessageLogRequest.Description = e.Source;
				aMessageLogRequest.Message = e.Message;
				aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
				aMessageLogRequest.LogFileID = LogFileIdentifier.FileErrorLog;
				aMessageLogRequest.RequestType = LogRequestType.LogToFile;
                _MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);
				
				// The failure is reported only through the return code, so callers must check for
				// RESULT_STATE.FINISHED.
				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}

		/// <summary>
		/// Follows the same unwrap-then-write path as StoreProductBaseData, but updates an existing
		/// row. The row is found through the IDProductBase field of the unwrapped attributes.
		/// </summary>
		public int UpdateProductBaseData(ProductBaseData inpProductBaseData)
		{
			ProductBaseAttributes aProductBase = new ProductBaseAttributes ();
			int aErrorCode = 0;

			SplitProductBaseData (inpProductBaseData, ref aProductBase);
			aErrorCode = UpdateProductBase (aProductBase);

			return aErrorCode;
		}

		private int UpdateProductBase(ProductBaseAttributes inpProductBase)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[9];			
			aParams [0] = new SqlParameter ("@catalogue_number", DbType.AnsiStringFixedLength);
			aParams [0].Value = inpProductBase.CatalogueNumber;
			aParams [1] = new SqlParameter ("@type", DbType.Int16);
			aParams [1].Value = inpProductBase.Type;
			aParams [2] = new SqlParameter ("@kind", DbType.Int16);
			aParams [2].Value = inpProductBase.Kind;
			aParams [3] = new SqlParameter ("@guarantee", DbType.Double);
			aParams [3].Value = inpProductBase.Guarantee;
			aParams [4] = new SqlParameter ("@delivery_time", DbType.Double);
			aParams [4].Value = inpProductBase.DeliveryTime;
			aParams [5] = new SqlParameter ("@pieces_in_package", DbType.Double);
			aParams [5].Value = inpProductBase.PiecesInPackage;
			aParams [6] = new SqlParameter ("@always_separate_pack", DbType.Int16);
			aParams [6].Value = inpProductBase.AlwaysSeparatePack;
			aParams [7] = new SqlParameter ("@all_in_one_pack", DbType.Int16);
			aParams [7].Value = inpProductBase.AllInOnePack;
			// The row to update is chosen only by this value, which comes from the attributes
			// object rather than from a separate argument.
			aParams [8] = new SqlParameter ("@ID_product_base", DbType.Int32);
			aParams [8].Value = inpProductBase.IDProductBase;

			try 
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_ProductBase", aParams);
				aErrorCode = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				MessageLogRequest aMessageLogRequest = new MessageLogRequest();
				aMessageLogRequest.Description = e.Source;
				aMessageLogRequest.Message = e.Message;
				aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
				aMessageLogRequest.LogFileID = LogFileIdentifier.FileErrorLog;
				aMessageLogRequest.RequestType = LogRequestType.LogToFile;
                _MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);
				
				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}

		/// <summary>
		/// Pass-through to DeleteProductBase. ProductBasicOpsModule.DeleteProductData calls it
		/// after the owning product row has been deleted.
		/// </summary>
		public int DeleteProductBaseData(int inpProductBaseID)
		{
			int aErrorCode = 0;

			aErrorCode = DeleteProductBase (inpProductBaseID);

			return aErrorCode;
		}

		/// <summary>
		/// Deletes by product base ID through sp_delete_ProductBase. The result code says only
		/// whether the call threw, not whether a row matched.
		/// </summary>
		private int DeleteProductBase(int inpProductBaseID)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[1];
			aParams [0] = new SqlParameter ("@ID_product_base", DbType.Int32);
			aParams [0].Value = inpProductBaseID;

			try 
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_ProductBase", aParams);
				aErrorCode = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				MessageLogRequest aMessageLogRequest = new MessageLogRequest();
				aMessageLogRequest.Description = e.Source;
				aMessageLogRequest.Message = e.Message;
				aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
				aMessageLogRequest.LogFileID = LogFileIdentifier.FileErrorLog;
				aMessageLogRequest.RequestType = LogRequestType.LogToFile;
                _MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);
				
				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}

		/// <summary>
		/// The language and product base IDs come from the arguments. The IDLanguage and
		/// IDProductBase fields of inpProductBaseLangAttrs are not read here.
		/// </summary>
		public int AddLangAttrsToProductBase(int inpLanguageID, int inpProductBaseID, ProductBaseLangAttrsAttributes inpProductBaseLangAttrs, ref int outProductBaseLangAttrsID)
		{
			int aErrorCode = 0;

			aErrorCode = StoreProductBaseLangAttrs (inpLanguageID, inpProductBaseID, inpProductBaseLangAttrs, ref outProductBaseLangAttrsID);

			return aErrorCode;
		}

		/// <summary>
		/// Of the text fields, only Name, Keywords, Description and EnhancedDescription are sent to
		/// sp_create_ProductBaseLangAttrs. The new row ID is read back with the same Int32 unboxing
		/// rule as StoreProductBase.
		/// </summary>
		private int StoreProductBaseLangAttrs(int inpLanguageID, int inpProductBaseID, ProductBaseLangAttrsAttributes inpProductBaseLangAttrs, ref int outProductBaseLangAttrsID)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[6];
			aParams [0] = new SqlParameter ("@name", DbType.AnsiStringFixedLength);
			aParams [0].Value = inpProductBaseLangAttrs.Name;
			aParams [1] = new SqlParameter ("@keywords", DbType.AnsiStringFixedLength);
			aParams [1].Value = inpProductBaseLangAttrs.Keywords;
			aParams [2] = new SqlParameter ("@description", DbType.AnsiStringFixedLength);
			aParams [2].Value = inpProductBaseLangAttrs.Description;
			// EnhancedDescription is sent as a Unicode String parameter. The three fields above it
			// use fixed-length ANSI strings.
			aParams [3] = new SqlParameter ("@enhanced_description", DbType.String);
			aParams [3].Value = inpProductBaseLangAttrs.EnhancedDescription;
			aParams [4] = new SqlParameter ("@ID_language", DbType.Int32);
			aParams [4].Value = inpLanguageID;
			aParams [5] = new SqlParameter ("@ID_product_base", DbType.Int32);
			aParams [5].Value = inpProductBaseID;
			
			try 
			{
				outProductBaseLangAttrsID = (int) _MicroCore.DBEngineMod.ExecuteScalar("sp_create_ProductBaseLangAttrs", aParams);
				aErrorCode = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				MessageLogRequest aMessageLogRequest = new MessageLogRequest();
				aMessageLogRequest.Description = e.Source;
				aMessageLogRequest.Message = e.Message;
				aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
				aMessageLogRequest.LogFileID = LogFileIdentifier.FileErrorLog;
				aMessageLogRequest.RequestType = LogRequestType.LogToFile;
                _MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);
				
				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}

		/// <summary>
		/// Removes language text by the pair of language and product base IDs, not by the row's
		/// IDRow key.
		/// </summary>
		public int RemoveLangAttrsFromProductBase(int inpLanguageID, int inpProductBaseID)
		{
			int aErrorCode = 0;

			aErrorCode = DeleteProductBaseLangAttrs (inpLanguageID, inpProductBaseID);

			return aErrorCode;
		}

		private int DeleteProductBaseLangAttrs(int inpLanguageID, int inpProductBaseID)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[2];
			aParams [0] = new SqlParameter ("@ID_language", DbType.Int32);
			aParams [0].Value = inpLanguageID;
			aParams [1] = new SqlParameter ("@ID_product_base", DbType.Int32);
			aParams [1].Value = inpProductBaseID;

			try 
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_ProductBaseLangAttrs", aParams);
				aErrorCode = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				MessageLogRequest aMessageLogRequest = new MessageLogRequest();
				aMessageLogRequest.Description = e.Source;
				aMessageLogRequest.Message = e.Message;
				aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
				aMessageLogRequest.LogFileID = LogFileIdentifier.FileErrorLog;
				aMessageLogRequest.RequestType = LogRequestType.LogToFile;
                _MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);
				
				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}

		/// <summary>
		/// Always returns 0, and both callers ignore the result. It only assigns the ProductBase
		/// member of the wrapper to the out reference.
		/// </summary>
		private int SplitProductBaseData(ProductBaseData inpProductBaseData, ref ProductBaseAttributes outProductBase)
		{
			int aErrorCode = 0;

			outProductBase = inpProductBaseData.ProductBase;

			return aErrorCode;
		}
    }
}
