/*
 * Stores a component of an ordered product as three linked records (a product base, an ordered
 * product base, and the component row that ties them to an ordered product), and reads back which
 * product base a component uses. Public methods hand work to private ones that call stored
 * procedures through _MicroCore.DBEngineMod. All of them return a MicroCoreErrors code, ferrOk on
 * success, and pass IDs out through ref parameters. The store runs in a fixed order because the
 * component row needs the IDs made by the two earlier inserts. Database exceptions are written to
 * the application log and returned as ferrDBException.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Catalogue.Products;

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   /// <summary>
   /// Field values of one component-of-ordered-product record. Int fields start at Int32.MinValue
   /// and strings at String.Empty until assigned, and the primary key is
   /// IDComponentOfOrderedProduct.
   /// </summary>
   public class ComponentOfOrderedProductAttributes: BaseAttributes
   {
      public int     IDComponentOfOrderedProduct   = Int32.MinValue;
      public String  ComponentGroupNameForMerch    = String.Empty;
      public String  ComponentGroupNameForCust     = String.Empty;
      public int     IDComponentOfProduct          = Int32.MinValue;
      public int     IDProduct                     = Int32.MinValue;
      public int     IDOrderedProductBase          = Int32.MinValue;
      public int     IDOrderedProduct              = Int32.MinValue;
      public int     IDComponentGroup              = Int32.MinValue;
      public String  Guid                          = String.Empty;

      public override int GetPrimaryKey()
      {
         return IDComponentOfOrderedProduct;
      }
      public override void SetPrimaryKey(int Value)
      {
         IDComponentOfOrderedProduct = Value;
      }
   }
}

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   public class ComponentOfOrderedProductModule: BaseModule
   {
      public ComponentOfOrderedProductModule(MicroCoreModule inMicroCoreModule):
         base(inMicroCoreModule)
      {
      }


      /// <summary>
      /// Returns exactly the code of GetCmpOfOrderedProdProductBaseID, so outProductBaseID is
      /// changed only when that code is ferrOk.
      /// </summary>
      public int ReadCmpOfOrderedProdProductBaseID(int inpCompOfOrderedProductID,
         ref int outProductBaseID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = GetCmpOfOrderedProdProductBaseID(inpCompOfOrderedProductID,
            ref outProductBaseID);

         return ret_val;
      }


      private int GetCmpOfOrderedProdProductBaseID(int inpCompOfOrderedProductID,
         ref int outProductBaseID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = { new SqlParameter("@ID_component_of_ordered_product", inpCompOfOrderedProductID) };

         try
         {
            SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReader(
               "sp_read_ComponentOfOrderedProduct",
               dbParams);
            // Only the first row is read. With no row the code stays ferrDBRecord and
            // outProductBaseID keeps the caller's value.
            if (reader.Read())
            {
               // An explicit cast of a DBNull column throws InvalidCastException, which the catch
               // below turns into ferrDBException.
               outProductBaseID = (int)reader["ID_product_base"];
               ret_val = MicroCoreErrors.ferrOk;
            }
            reader.Close();
         }
         catch (Exception ex)
         {
            // The log entry takes the exception source as description and its message as text, at
            // priority 1, in the application log, as an Error.
            MessageLogRequest messageLogRequest = new MessageLogRequest();
            messageLogRequest.Description = ex.Source;
            messageLogRequest.Message = ex.Message;
            messageLogRequest.Priority = 1;
            messageLogRequest.LogFileID = LogFileIdentifier.logApp;
            messageLogRequest.RequestType = LogRequestType.Error;
            _MicroCore.LogObjectMod.WriteMessage(messageLogRequest);

            ret_val = MicroCoreErrors.ferrDBException;
         }

         return ret_val;
      }


      /// <summary>
      /// Each step runs only if the previous one returned ferrOk, so the first failure code is
      /// returned and later steps are skipped. This method itself removes nothing stored by earlier
      /// steps. For example, if the product base gets ID 7 and the ordered product base gets ID 12,
      /// the component row is created with 7, 12 and inpOrderedProductID, and its new ID lands in
      /// outCompOfOrderedProductID.
      /// </summary>
      public int StoreComponentOfOrderedProductData(CompOfOrderedProductData
         inpCompOfOrderedProductData,
         int inpOrderedProductID,
         ref int outCompOfOrderedProductID)
      {
         ProductBaseData productBaseData = default(ProductBaseData);
         ComponentOfOrderedProductAttributes
                  componentOfOrderedProduct = new
                  ComponentOfOrderedProductAttributes();
         OrderedProductBaseData orderedProductBaseData = default(OrderedProductBaseData);
         int ret_val = MicroCoreErrors.ferrDBRecord;
         int orderedProductBaseID = 0;
         int productBaseID = 0;

         // Replaces the three locals with the parts held in the input, so the freshly created
         // attributes object is discarded. The returned code is not read.
         SplitComponentOfOrderedProductData(inpCompOfOrderedProductData,
            ref componentOfOrderedProduct,
            ref orderedProductBaseData,
            ref productBaseData);

         ret_val = _MicroCore.Catalogue.Products.ProductBase.StoreProductBaseData(
            productBaseData,
            ref productBaseID);

         if (ret_val == MicroCoreErrors.ferrOk)
            ret_val = _MicroCore.Orders.OrderProducts.OrderedProductBase.StoreOrderedProductBaseData(
            orderedProductBaseData,
            ref orderedProductBaseID);

         if (ret_val == MicroCoreErrors.ferrOk)
            ret_val = StoreComponentOfOrderedProduct(
            componentOfOrderedProduct,
            orderedProductBaseID,
            inpOrderedProductID,
            productBaseID,
            ref outCompOfOrderedProductID);

         return ret_val;
      }


      /// <summary>
      /// Only IDComponentOfProduct is taken from the attributes. The product base, ordered product
      /// base and ordered product IDs come from the arguments.
      /// </summary>
      private int StoreComponentOfOrderedProduct(
         ComponentOfOrderedProductAttributes inpComponentOfOrderedProduct,
         int inpOrderedProductBaseID,
         int inpOrderedProductID,
         int inpProductBaseID,
         ref int outCompOfOrderedProductID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = new SqlParameter[4];

            dbParams[0] = new SqlParameter("@ID_product_base", DbType.Int32);
            dbParams[0].Value = inpProductBaseID;
            dbParams[1] = new SqlParameter("@ID_component_of_product", DbType.Int32);
            dbParams[1].Value = inpComponentOfOrderedProduct.IDComponentOfProduct;
            dbParams[2] = new SqlParameter("@ID_ordered_product_base",
               DbType.Int32);
            dbParams[2].Value = inpOrderedProductBaseID;
            dbParams[3] = new SqlParameter("@ID_ordered_product", DbType.Int32);
            dbParams[3].Value = inpOrderedProductID;

         try
         {
            // The procedure's scalar result becomes the new component ID. Convert.ToInt32 returns
            // 0 for null and throws for DBNull, which ends in ferrDBException.
            outCompOfOrderedProductID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar(
               "sp_create_ComponentOfOrderedProduct",
               dbParams));

            ret_val = MicroCoreErrors.ferrOk;
         }
         catch (Exception ex)
         {
            MessageLogRequest messageLogRequest = new MessageLogRequest();
            messageLogRequest.Description = ex.Source;
            messageLogRequest.Message = ex.Message;
            messageLogRequest.Priority = 1;
            messageLogRequest.LogFileID = LogFileIdentifier.logApp;
            messageLogRequest.RequestType = LogRequestType.Error;
            _MicroCore.LogObjectMod.WriteMessage(messageLogRequest);

            ret_val = MicroCoreErrors.ferrDBException;
         }

         return ret_val;
      }


      /// <summary>
      /// Language attributes are attached to the product base behind the component, not to the
      /// component row. The lookup finds that base ID, and only on ferrOk does
      /// AddLangAttrsToProductBase store the attributes and return their ID through
      /// outProductBaseLangAttrsID.
      /// </summary>
      public int AddLangAttrsToCmpOfOrderedProductReq(int
         inpCompOfOrderedProductID,
         int inpLanguageID,
         ProductBaseLangAttrsAttributes inpProductBaseLangAttrs,
         ref int outProductBaseLangAttrsID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         int productBaseID = 0;

         ret_val = ReadCmpOfOrderedProdProductBaseID(inpCompOfOrderedProductID,
            ref productBaseID);

         if (ret_val == MicroCoreErrors.ferrOk)
            ret_val = _MicroCore.Catalogue.Products.ProductBase.AddLangAttrsToProductBase(
            inpLanguageID,
            productBaseID,
            inpProductBaseLangAttrs,
            ref outProductBaseLangAttrsID);

         return ret_val;
      }

      /// <summary>
      /// Copies references to the three parts of the input into the ref arguments without checking
      /// them. It returns ferrDBRecord on every call.
      /// </summary>
      private int SplitComponentOfOrderedProductData(
         CompOfOrderedProductData inpCompOfOrderedProductData,
         ref ComponentOfOrderedProductAttributes outComponentOfOrderedProduct,
         ref OrderedProductBaseData outOrderedProductBaseData,
         ref ProductBaseData outProductBaseData)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         outComponentOfOrderedProduct = inpCompOfOrderedProductData.ComponentOfOrderedProduct;
         outOrderedProductBaseData = inpCompOfOrderedProductData.OrderedProductBaseData;
         outProductBaseData = inpCompOfOrderedProductData.ProductBaseData;

         return ret_val;
      }
   }
}
