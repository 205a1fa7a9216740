/*
 * Handles the database side of single products: updating a product row, deleting a product
 * together with its dependent records, and building the insert parameters for a new product.
 * Product data arrives either as a ProductAttributes object or as a ProductData wrapper that
 * SplitProductData breaks into its IS object, product, product base and URL reference holder
 * parts. Each stored-procedure call returns a RESULT_STATE code and logs any exception to the
 * error log file. Deletion reads related IDs through the sibling modules under
 * _MicroCore.Catalogue and then deletes records in a fixed order.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
	using System;
	using System.Data;
    using System.Data.SqlClient;

    using Quaretix.ValleTra.MicroCore.Catalogue;
	using Quaretix.ValleTra.Misc.Logging;

	/// <summary>
	/// Built on BaseModule, so _MicroCore supplies the database engine, the logger and the other
	/// catalogue modules.
	/// </summary>
	public class ProductBasicOpsModule : BaseModule
    {
		public ProductBasicOpsModule( MicroCoreModule inMicroCoreModule ) :
			base ( inMicroCoreModule )
		{}

		/// <summary>
		/// Inserts one product through sp_create_Product and returns its new ID in outProductID
		/// when the insert succeeds. The IS object, product base and URL reference holder IDs come
		/// from arguments, not from inpProduct.
		/// </summary>
		private int StoreProduct(int inpISObjectID, ProductAttributes inpProduct, int inpProductBaseID, int inpURLReferenceHolderID, ref int outProductID)
		{
			int aErrorCode = 0;

			// The thirty parameters bind by name, so their array order matters only for keeping
			// the matching update list easy to compare.
			SqlParameter[] aParams = new SqlParameter[30];
			aParams [0] = new SqlParameter ("@thumbnail", DbType.AnsiStringFixedLength);
			aParams [0].Value = inpProduct.Thumbnail;
			aParams [1] = new SqlParameter ("@picture", DbType.AnsiStringFixedLength);
			aParams [1].Value = inpProduct.Picture;
			aParams [2] = new SqlParameter ("@added_on", DbType.DateTime);
			aParams [2].Value = inpProduct.AddedOn;
			aParams [3] = new SqlParameter ("@amount_in_store", DbType.Double);
			aParams [3].Value = inpProduct.AmountInStore;
			aParams [4] = new SqlParameter ("@inclusion_in_auto_offers", DbType.Int16);
			aParams [4].Value = inpProduct.InclusionInAutoOffers;
			aParams [5] = new SqlParameter ("@daily_sale_simulation_amount", DbType.Double);
			aParams [5].Value = inpProduct.DailySaleSimulationAmount;
			aParams [6] = new SqlParameter ("@only_sell_whole_packages", DbType.Int16);
			aParams [6].Value = inpProduct.OnlySellWholePackages;
			aParams [7] = new SqlParameter ("@action", DbType.Int16);
			aParams [7].Value = inpProduct.Action;
			aParams [8] = new SqlParameter ("@hidden", DbType.Int16);
			aParams [8].Value = inpProduct.Hidden;
			// The New field is sent under the parameter name @newbie.
			aParams [9] = new SqlParameter ("@newbie", DbType.Int16);
			aParams [9].Value = inpProduct.New;
			aParams [10] = new SqlParameter ("@not_in_store", DbType.Int16);
			aParams [10].Value = inpProduct.NotInStore;
			aParams [11] = new SqlParameter ("@preparing", DbType.Int16);
			aParams [11].Value = inpProduct.Preparing;
			aParams [12] = new SqlParameter ("@price_hidden", DbType.Int16);
			aParams [12].Value = inpProduct.PriceHidden;
			aParams [13] = new SqlParameter ("@sale", DbType.Int16);
			aParams [13].Value = inpProduct.Sale;
			aParams [14] = new SqlParameter ("@sale_forbidden", DbType.Int16);
			aParams [14].Value = inpProduct.SaleForbidden;
			aParams [15] = new SqlParameter ("@tip", DbType.Int16);
			aParams [15].Value = inpProduct.Tip;
			aParams [16] = new SqlParameter ("@sign_1", DbType.Int16);
			aParams [16].Value = inpProduct.Sign1;
			aParams [17] = new SqlParameter ("@sign_2", DbType.Int16);
			aParams [17].Value = inpProduct.Sign2;
			aParams [18] = new SqlParameter ("@sign_3", DbType.Int16);
			aParams [18].Value = inpProduct.Sign3;
			aParams [19] = new SqlParameter ("@ID_product_base", DbType.Int32);
			aParams [19].Value = inpProductBaseID;
			// In the create call this slot carries the IS object ID. In the update call the same
			// position carries @ID_product.
			aParams [20] = new SqlParameter ("@ID_IS_object", DbType.Int32);
			aParams [20].Value = inpISObjectID;
			aParams [21] = new SqlParameter ("@ID_storeroom", DbType.Int32);
			aParams [21].Value = inpProduct.IDStoreroom;
			aParams [22] = new SqlParameter ("@ID_supplier", DbType.Int32);
			aParams [22].Value = inpProduct.IDSupplier;
			aParams [23] = new SqlParameter ("@ID_manufacturer", DbType.Int32);
			aParams [23].Value = inpProduct.IDManufacturer;
			aParams [24] = new SqlParameter ("@ID_VAT_rate", DbType.Int32);
			aParams [24].Value = inpProduct.IDVATRate;
			// The three price lists map as follows: IDEndPriceList to @ID_price_list,
			// IDRecommendedPriceList to @ID_price_list1, and IDBuyingPriceList to @ID_price_list2.
			aParams [25] = new SqlParameter ("@ID_price_list", DbType.Int32);
			aParams [25].Value = inpProduct.IDEndPriceList;
			aParams [26] = new SqlParameter ("@ID_price_list1", DbType.Int32);
			aParams [26].Value = inpProduct.IDRecommendedPriceList;
			aParams [27] = new SqlParameter ("@ID_price_list2", DbType.Int32);
			aParams [27].Value = inpProduct.IDBuyingPriceList;
			aParams [28] = new SqlParameter ("@ID_currency", DbType.Int32);
			aParams [28].Value = inpProduct.IDCurrency;
			aParams [29] = new SqlParameter ("@ID_URL_reference_holder", DbType.Int32);
			aParams [29].Value = inpURLReferenceHolderID;
			
			try 
			{
				// The (int) cast requires the procedure to return a boxed Int32. Any other result
				// type throws and ends in the catch block as SQL_QUERY_ERROR.
				outProductID = (int) _MicroCore.DBEngineMod.ExecuteScalar ("sp_create_Product" , aParams);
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
		/// Splits the wrapper into its four parts but writes only the product row. The IS object,
		/// product base and URL reference holder data in inpProductData are not updated by this
		/// method.
		/// </summary>
		public int UpdateProductData(ProductData inpProductData)
		{
			int aErrorCode = 0;

			Bases.ISObjectData aISObjectData = null;
			ProductAttributes aProduct = null;
			ProductBaseData aProductBaseData = default(ProductBaseData);
			URLReferenceHolderData aURLReferenceHolderData = default(URLReferenceHolderData);

			SplitProductData (inpProductData, ref aISObjectData, ref aProduct, ref aProductBaseData, ref aURLReferenceHolderData);
			aErrorCode = UpdateProduct (aProduct);

			return aErrorCode;
		}

		private int UpdateProduct(ProductAttributes inpProduct)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[29];
			aParams [0] = new SqlParameter ("@thumbnail", DbType.AnsiStringFixedLength);
			aParams [0].Value = inpProduct.Thumbnail;
			aParams [1] = new SqlParameter ("@picture", DbType.AnsiStringFixedLength);
			aParams [1].Value = inpProduct.Picture;
			aParams [2] = new SqlParameter ("@added_on", DbType.DateTime);
			aParams [2].Value = inpProduct.AddedOn;
			aParams [3] = new SqlParameter ("@amount_in_store", DbType.Double);
			aParams [3].Value = inpProduct.AmountInStore;
			aParams [4] = new SqlParameter ("@inclusion_in_auto_offers", DbType.Int16);
			aParams [4].Value = inpProduct.InclusionInAutoOffers;
			aParams [5] = new SqlParameter ("@daily_sale_simulation_amount", DbType.Double);
			aParams [5].Value = inpProduct.DailySaleSimulationAmount;
			aParams [6] = new SqlParameter ("@only_sell_whole_packages", DbType.Int16);
			aParams [6].Value = inpProduct.OnlySellWholePackages;
			aParams [7] = new SqlParameter ("@action", DbType.Int16);
			aParams [7].Value = inpProduct.Action;
			aParams [8] = new SqlParameter ("@hidden", DbType.Int16);
			aParams [8].Value = inpProduct.Hidden;
			aParams [9] = new SqlParameter ("@newbie", DbType.Int16);
			aParams [9].Value = inpProduct.New;
			aParams [10] = new SqlParameter ("@not_in_store", DbType.Int16);
			aParams [10].Value = inpProduct.NotInStore;
			aParams [11] = new SqlParameter ("@preparing", DbType.Int16);
			aParams [11].Value = inpProduct.Preparing;
			aParams [12] = new SqlParameter ("@price_hidden", DbType.Int16);
			aParams [12].Value = inpProduct.PriceHidden;
			aParams [13] = new SqlParameter ("@sale", DbType.Int16);
			aParams [13].Value = inpProduct.Sale;
			aParams [14] = new SqlParameter ("@sale_forbidden", DbType.Int16);
			aParams [14].Value = inpProduct.SaleForbidden;
			aParams [15] = new SqlParameter ("@tip", DbType.Int16);
			aParams [15].Value = inpProduct.Tip;
			aParams [16] = new SqlParameter ("@sign_1", DbType.Int16);
			aParams [16].Value = inpProduct.Sign1;
			aParams [17] = new SqlParameter ("@sign_2", DbType.Int16);
			aParams [17].Value = inpProduct.Sign2;
			aParams [18] = new SqlParameter ("@sign_3", DbType.Int16);
			aParams [18].Value = inpProduct.Sign3;
			aParams [19] = new SqlParameter ("@ID_product_base", DbType.Int32);
			aParams [19].Value = inpProduct.IDProductBase;
			aParams [20] = new SqlParameter ("@ID_product", DbType.Int32);
			// The row to update is chosen by IDProduct, which is the same field GetPrimaryKey
			// returns.
			aParams [20].Value = inpProduct.IDProduct;
			aParams [21] = new SqlParameter ("@ID_storeroom", DbType.Int32);
			aParams [21].Value = inpProduct.IDStoreroom;
			aParams [22] = new SqlParameter ("@ID_supplier", DbType.Int32);
			aParams [22].Value = inpProduct.IDSupplier;
			aParams [23] = new SqlParameter ("@ID_manufacturer", DbType.Int32);
			aParams [23].Value = inpProduct.IDManufacturer;
			aParams [24] = new SqlParameter ("@ID_VAT_rate", DbType.Int32);
			aParams [24].Value = inpProduct.IDVATRate;
			aParams [25] = new SqlParameter ("@ID_price_list", DbType.Int32);
			aParams [25].Value = inpProduct.IDEndPriceList;
			aParams [26] = new SqlParameter ("@ID_price_list1", DbType.Int32);
			aParams [26].Value = inpProduct.IDRecommendedPriceList;
			aParams [27] = new SqlParameter ("@ID_price_list2", DbType.Int32);
			aParams [27].Value = inpProduct.IDBuyingPriceList;
			aParams [28] = new SqlParameter ("@ID_currency", DbType.Int32);
			aParams [28].Value = inpProduct.IDCurrency;
			
			try 
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_update_Product", aParams);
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
		/// Deletes a product together with its assembly, its URL reference holder and its product
		/// base. The return value is only the product row's own delete result, and the results of
		/// the dependent deletes are discarded.
		/// </summary>
		public int DeleteProductData(int inpProductID)
		{
			int aErrorCode = 0;

			// These IDs start at 0 and are filled by the reads below. The reads look up the IDs
			// through the product ID, so they run before the product row is deleted.
			int aURLReferenceHolderID = 0;
			int aProductBaseID = 0;
			int aISObjectID = 0;
			int aAssemblyID = 0;

            _MicroCore.Catalogue.Products.ProductAssembly.ReadAssemblyIDForProduct(inpProductID, ref aAssemblyID);
			_MicroCore.Catalogue.Products.ProductIDReading.ReadProductURLReferenceHolderID(inpProductID, ref aURLReferenceHolderID);
			_MicroCore.Catalogue.Products.ProductIDReading.ReadProductProductBaseID(inpProductID, ref aProductBaseID);
			_MicroCore.Catalogue.Products.ProductIDReading.ReadProductISObjectID(inpProductID, ref aISObjectID);

			// An assembly ID of 0 means no assembly was read, so no assembly delete is attempted.
			// For example, if product 42 reads assembly ID 7, assembly 7 is deleted before product
			// 42.
			if (aAssemblyID != 0)
				_MicroCore.Catalogue.Products.ProductAssembly.DeleteProductAssembly(aAssemblyID);
			// The assembly delete has already run at this point. If this delete fails, the
			// assembly stays deleted while the product, URL reference holder and base remain.
			aErrorCode = DeleteProduct(inpProductID);
			// The URL reference holder and product base are deleted only after the product row
			// itself was deleted successfully.
			if (aErrorCode == (int)RESULT_STATE.FINISHED)
			{
				_MicroCore.Catalogue.URLReferenceHolder.DeleteURLReferenceHolderData(aURLReferenceHolderID);
				_MicroCore.Catalogue.Products.ProductBase.DeleteProductBaseData(aProductBaseID);
			}

			return aErrorCode;
		}

		/// <summary>
		/// Deletes the product row through sp_delete_Product. FINISHED means only that no exception
		/// was thrown.
		/// </summary>
		private int DeleteProduct(int inpProductID)
		{
			int aErrorCode = 0;

			SqlParameter[] aParams = new SqlParameter[1];
			aParams [0] = new SqlParameter ("@ID_product", DbType.Int32);
			aParams [0].Value = inpProductID;

			try 
			{
				_MicroCore.DBEngineMod.ExecuteProcedureNonQuery("sp_delete_Product", aParams);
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
		/// Split
		/// </summary>
		private int SplitProductData(ProductData inpProductData, ref Bases.ISObjectData outISObjectData, ref ProductAttributes outProduct , ref ProductBaseData outProductBaseData , ref URLReferenceHolderData outURLReferenceHolderData)
		{
			int aErrorCode = 0;

			// Assigns the four members of the wrapper to the out parameters. The method always
			// returns 0.
			outISObjectData = inpProductData.ISObjectData;
			outProduct = inpProductData.Product;
			outProductBaseData = inpProductData.ProductBaseData;
			outURLReferenceHolderData = inpProductData.URLReferenceHolderData;

			return aErrorCode;
		}
	}
}
