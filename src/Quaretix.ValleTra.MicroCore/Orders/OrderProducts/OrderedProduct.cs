/*
 * Stores an ordered product as three linked records (a product base, an ordered product base and
 * the ordered product row), reads which product base an ordered product uses, and forwards the
 * adding of a component to the component module. The store runs its steps in order and stops at
 * the first code other than ferrOk, because the final row needs the IDs made by the first two.
 * Each method returns a MicroCoreErrors code and passes IDs through ref parameters. Database
 * exceptions are logged to the application log and returned as ferrDBException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Catalogue.Products;

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   /// <summary>
   /// Serializable field values of one ordered product. Numeric fields start at Int32.MinValue,
   /// WasInOriginalOrder starts at true and the other flags at false, and the primary key is
   /// IDOrderedProduct.
   /// </summary>
   [Serializable]
   public class OrderedProductAttributes: ISObjectBaseAttributes
   {
      public int      IDOrderedProduct = Int32.MinValue;
      public bool     Cancelled = false;
      public bool WasInOriginalOrder = true;
      public int      IDOrder = Int32.MinValue;
      public int      IDProduct = Int32.MinValue;
      public int      IDOrderedProductBase = Int32.MinValue;
      /// <summary>
      /// Piece counts are doubles, so fractional quantities can be held.
      /// </summary>
      public double Pieces = Int32.MinValue;
      public double PiecePrice = Int32.MinValue;
      public double PiecePriceWithVAT = Int32.MinValue;
      public double AllPiecesPrice = Int32.MinValue;
      public double AllPiecesPriceWithVAT = Int32.MinValue;
      public bool BuyedForPoints = false;
      public double   PriceInPoints = Int32.MinValue;
      public double OtherDiscountsValue = Int32.MinValue;
      public double OtherDiscountsValueWithVat = Int32.MinValue;
      public double Guarantee = Int32.MinValue;
      public bool     AsGift = false;
      public double   ExchangeRateUsedForConversion = Int32.MinValue;
      public double CustomerPieces = Int32.MinValue;

      public override int GetPrimaryKey()
      {
         return IDOrderedProduct;
      }

      public override void SetPrimaryKey(int Value)
      {
         IDOrderedProduct = Value;
      }
   }
}

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   public class OrderedProductModule: BaseModule
   {
      public OrderedProductModule(MicroCoreModule inMicroCoreModule):
         base(inMicroCoreModule)
      {
      }


      /// <summary>
      /// Returns exactly the code of GetOrderedProductProductBaseID, so outProductBaseID changes
      /// only on ferrOk.
      /// </summary>
      public int ReadOrderedProductProductBaseID(int inpOrderedProductID,
         ref int outProductBaseID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = GetOrderedProductProductBaseID(inpOrderedProductID, ref
            outProductBaseID);

         return ret_val;
      }


      private int GetOrderedProductProductBaseID(int inpOrderedProductID,
         ref int outProductBaseID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = { new SqlParameter("@ID_ordered_product", inpOrderedProductID) };

         try
         {
            SqlDataReader reader = _MicroCore.DBEngineMod.ExecuteReader
               ("sp_read_OrderedProduct",
               dbParams);
            // Only the first row counts; with no row the code stays ferrDBRecord. A DBNull
            // ID_product_base makes the cast throw, which ends in ferrDBException.
            if (reader.Read())
            {
               outProductBaseID = (int)reader["ID_product_base"];
               ret_val = MicroCoreErrors.ferrOk;
            }
            reader.Close();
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
      /// Stores the product base first, then the ordered product base, then the ordered product
      /// row. A failing step skips the rest and its code is returned, and nothing stored earlier is
      /// removed here. For example, base IDs 7 and 12 from the first two steps are passed with
      /// inpOrderID and inpProductID to StoreOrderedProduct, whose new ID goes to
      /// outOrderedProductID.
      /// </summary>
      private int StoreOrderedProductData(int inpOrderID,
         OrderedProductData inpOrderedProductData,
         int inpProductID,
         ref int outOrderedProductID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         OrderedProductAttributes orderedProduct = new
            OrderedProductAttributes();
         OrderedProductBaseData orderedProductBaseData = default(OrderedProductBaseData);
         ProductBaseData productBaseData = default(ProductBaseData);
         int orderedProductBaseID = 0;
         int productBaseID = 0;

         SplitOrderedProductData(inpOrderedProductData,
            ref orderedProduct,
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
            ret_val = StoreOrderedProduct(inpOrderID,
            orderedProduct,
            orderedProductBaseID,
            productBaseID,
            inpProductID,
            ref outOrderedProductID);

         return ret_val;
      }


      /// <summary>
      /// From the attributes only Cancelled and WasInOriginalOrder are sent; the order, product and
      /// both base IDs come from the arguments. The procedure's scalar result becomes the new
      /// ordered product ID.
      /// </summary>
      private int StoreOrderedProduct(int inpOrderID,
         OrderedProductAttributes inpOrderedProduct,
         int inpOrderedProductBaseID,
         int inpProductBaseID,
         int inpProductID,
         ref int outOrderedProductID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;
         SqlParameter[] dbParams = new SqlParameter[6];

         // Both flags are bools placed in parameters declared as Int16.
         dbParams[0] = new SqlParameter("@cancelled", DbType.Int16);
         dbParams[0].Value = inpOrderedProduct.Cancelled;
         dbParams[1] = new SqlParameter("@was_in_original_order", DbType.Int16);
         dbParams[1].Value = inpOrderedProduct.WasInOriginalOrder;
         dbParams[2] = new SqlParameter("@ID_ordered_product_base", DbType.Int32);
         dbParams[2].Value = inpOrderedProductBaseID;
         dbParams[3] = new SqlParameter("@ID_product_base", DbType.Int32);
         dbParams[3].Value = inpProductBaseID;
         dbParams[4] = new SqlParameter("@ID_order", DbType.Int32);
         dbParams[4].Value = inpOrderID;
         dbParams[5] = new SqlParameter("@ID_product", DbType.Int32);
         dbParams[5].Value = inpProductID;

         try
         {
            // Convert.ToInt32 returns 0 for a null scalar and throws for DBNull, which the catch
            // turns into ferrDBException.
            outOrderedProductID = Convert.ToInt32(_MicroCore.DBEngineMod.ExecuteScalar("sp_create_OrderedProduct",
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
      /// Passes straight through to the component module's StoreComponentOfOrderedProductData,
      /// which creates the product base, ordered product base and component row for
      /// inpOrderedProductID. Its code and new component ID are returned unchanged.
      /// </summary>
      public int AddCompOfOrderedProdToOrderedProductReq(
         CompOfOrderedProductData inpCompOfOrderedProductData,
         int inpOrderedProductID,
         ref int outCompOfOrderedProductID)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;

         ret_val = _MicroCore.Orders.OrderProducts.ComponentOfOrderedProduct.StoreComponentOfOrderedProductData(inpCompOfOrderedProductData, inpOrderedProductID, ref outCompOfOrderedProductID);

         return ret_val;
      }


      private int SplitOrderedProductData(OrderedProductData inpOrderedProductData,
         ref OrderedProductAttributes outOrderedProduct,
         ref OrderedProductBaseData outOrderedProductBaseData,
         ref ProductBaseData outProductBaseData)
      {
         int ret_val = MicroCoreErrors.ferrDBRecord;


         return ret_val;
      }
   }
}
