/*
 * Reads single id columns of a product row. Each of the four public readers names one column and
 * delegates to GetProductColumnID. That method runs sp_read_Product for the product id and takes
 * the column from the first row only, so reading two ids costs two procedure calls. The two
 * remaining module classes only pass the MicroCoreModule to BaseModule.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
	using System;
	using System.Data.SqlClient;

	using Quaretix.ValleTra.Misc.Logging;

	/// <summary>
	/// Reads the ids a product row refers to (sp_read_Product)
	/// </summary>
	public class ProductIDReadingModule : BaseModule
	{
		public ProductIDReadingModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		public int ReadProductISObjectID(int inpProductID, ref int outISObjectID)
		{
			return GetProductColumnID(inpProductID, "IDISObject", ref outISObjectID);
		}

		public int ReadProductURLReferenceHolderID(int inpProductID, ref int outURLReferenceHolderID)
		{
			return GetProductColumnID(inpProductID, "IDURLReferenceHolder", ref outURLReferenceHolderID);
		}

		public int ReadProductProductBaseID(int inpProductID, ref int outProductBaseID)
		{
			return GetProductColumnID(inpProductID, "IDProductBase", ref outProductBaseID);
		}

		public int ReadProductEndPriceListID(int inpProductID, ref int outPriceListID)
		{
			return GetProductColumnID(inpProductID, "IDEndPriceList", ref outPriceListID);
		}

		// 4 - read, 0 - no such product, 1 - database error
		private int GetProductColumnID(int inpProductID, string inpColumnName, ref int outID)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[1];
			aParams[0] = new SqlParameter("@ID_product", inpProductID);

			try
			{
				// Only the first row is looked at. When there is none, outID keeps the caller's
				// value and the initial 0 is returned.
				using (SqlDataReader aReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Product", aParams))
				{
					if (aReader.Read())
					{
						// GetOrdinal throws when the procedure returns no column of this name, and
						// GetInt32 throws on NULL. Both are caught and turned into
						// SQL_QUERY_ERROR.
						outID = aReader.GetInt32(aReader.GetOrdinal(inpColumnName));
						aErrorCode = (int)RESULT_STATE.FINISHED;
					}
				}
			}
			catch (Exception e)
			{
				MessageLogRequest aMessageLogRequest = new MessageLogRequest();
				aMessageLogRequest.Description = e.Source;
				aMessageLogRequest.Message = e.Message;
				aMessageLogRequest.Priority = (int)TracePrior.TP_Normal;
				// Errors here go to the file error log, not the catalogue log that the component
				// modules use.
				aMessageLogRequest.LogFileID = LogFileIdentifier.FileErrorLog;
				aMessageLogRequest.RequestType = LogRequestType.LogToFile;
				_MicroCore.LogObjectMod.WriteMessage(aMessageLogRequest);

				aErrorCode = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}

			return aErrorCode;
		}
	}

	// Product modules that ProductsModule hands out; nothing calls a member of them yet.
	public class ProductBasicRequestsModule : BaseModule
	{
		public ProductBasicRequestsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class ProductPropertyRefinementModule : BaseModule
	{
		public ProductPropertyRefinementModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}
}
