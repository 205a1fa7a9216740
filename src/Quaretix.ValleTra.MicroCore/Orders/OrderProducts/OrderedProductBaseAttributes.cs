/*
 * Holds the field values of one ordered product base record: catalogue and piece prices with and
 * without VAT, piece count, VAT rate and storeroom IDs, and text such as the catalogue number,
 * names for merchant and customer, codes and three user fields.
 */
using System;

namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
   /// <summary>
   /// Numeric fields, the doubles included, start at Int32.MinValue and strings at String.Empty.
   /// The primary key is IDOrderedProductBase.
   /// </summary>
   public class OrderedProductBaseAttributes: BaseAttributes
   {
      public int IDOrderedProductBase = Int32.MinValue;
      public double VATRate = Int32.MinValue;
      public double CataloguePrice = Int32.MinValue;
      public double CataloguePriceWithVAT = Int32.MinValue;
      public double Pieces = Int32.MinValue;
      public double PiecePrice = Int32.MinValue;
      public double PiecePriceWithVAT = Int32.MinValue;
      public double AllPiecesPrice = Int32.MinValue;
      public double AllPiecesPriceWithVAT = Int32.MinValue;
      public int IDVATRate = Int32.MinValue;
      public int IDStoreroom = Int32.MinValue;
      public String  CatalogueNumber = String.Empty;
      public String  ProductNameForMerch = String.Empty;
      public String  ProductNameForCust = String.Empty;
      public String  IDES = String.Empty;
      public String  MeasurementUnit = String.Empty;
      public String ExtraPay = String.Empty;
      public String EAN = String.Empty;
      public String ProductNo = String.Empty;
      public String UserField1 = String.Empty;
      public String UserField2 = String.Empty;
      public String UserField3 = String.Empty;
      public String IDES2 = String.Empty;
      public String ESData = String.Empty;

      public override int GetPrimaryKey()
      {
         return IDOrderedProductBase;
      }
      public override void SetPrimaryKey(int Value)
      {
         IDOrderedProductBase = Value;
      }
   }
}
