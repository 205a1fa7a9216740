/*
 * Holds one product's attributes as public fields, with IDProduct serving as the primary key
 * through the base-class key overrides. Fields that have not been set keep sentinel defaults:
 * int.MinValue for integer IDs, DBEngine.DATETIME_NULL_VALUE for dates, and false or empty strings
 * for flags and text. ProductBasicOpsModule reads these fields when it builds the parameter lists
 * for its create and update stored procedures, and sends each flag as an Int16 parameter.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    using System;
    using Quaretix.ValleTra.MicroCore.Bases;
    using Quaretix.ValleTra.DatabaseLayer;

    [Serializable]
    public class ProductAttributes: ISObjectBaseWithSettingAttributes
    {
        /// <summary>
        /// The primary key is IDProduct, so any base-class code that reads or assigns the key
        /// through these two overrides works directly on that field.
        /// </summary>
        public override int GetPrimaryKey()
        {
            return this.IDProduct;
        }
        public override void SetPrimaryKey(int Value)
        {
            this.IDProduct = Value;
        }

        /// <summary>
        /// Stays at int.MinValue until SetPrimaryKey or a direct assignment gives the product an
        /// ID.
        /// </summary>
        public int IDProduct = int.MinValue;

        public string Thumbnail = String.Empty;
        public string Picture = String.Empty;
        public string IDThumbnail = String.Empty;
        public string IDPicture = String.Empty;

        /// <summary>
        /// Starts at the database layer's null date, not DateTime.MinValue, so an unset date
        /// matches what DBEngine treats as null.
        /// </summary>
        public DateTime AddedOn = DBEngine.DATETIME_NULL_VALUE;
        
        /// <summary>
        /// Uses double.MinValue as its sentinel, which differs from the dimension and points fields
        /// below. Those start at int.MinValue widened to -2147483648.0.
        /// </summary>
        public double AmountInStore = double.MinValue;
        
        public bool InclusionInAutoOffers = false;
        public double DailySaleSimulationAmount = 0.0;

        public bool OnlySellWholePackages = false;
        
        public bool Action = false;
        public bool Hidden = false;
        public bool AGHidden = false;
        public bool New = false;
        public bool NotInStore = false;
        public bool Preparing = false;
        public bool PriceHidden = false;
        public bool Sale = false;
        public bool SaleForbidden = false;
        public bool Tip = false;

        public bool Sign1 = false;
        public bool Sign2 = false;
        public bool Sign3 = false;

        /// <summary>
        /// Every reference ID starts at int.MinValue. On create, the product base ID comes from a
        /// method argument instead of this field. On update, it is read from this field.
        /// </summary>
        public int IDProductBase = int.MinValue;
        public int IDStoreroom = int.MinValue;
        public int IDSupplier = int.MinValue;
        public int IDManufacturer = int.MinValue;
        public int IDVATRate = int.MinValue;
        public int IDEndPriceList = int.MinValue;
        public int IDRecommendedPriceList = int.MinValue;
        public int IDBuyingPriceList = int.MinValue;
        public int IDCurrency = int.MinValue;

        public bool CanChooseFromAllParts = false;
        /// <summary>
        /// Initialised from int.MinValue, so an unset weight or dimension reads as -2147483648.0
        /// rather than double.MinValue or zero.
        /// </summary>
        public double Weight = int.MinValue;
        public double PackingWeight = int.MinValue;
        public double Length = int.MinValue;
        public double Width = int.MinValue;
        public double Height = int.MinValue;
        public double PackingLength = int.MinValue;
        public double PackingWidth = int.MinValue;
        public double PackingHeight = int.MinValue;

        public bool Oversized = false;
        public bool Fragile = false;
        public bool KeepUpside = false;
        /// <summary>
        /// Unlike the other fields, the unit and the two amounts below start with real values
        /// ("ks", 1.0 and 1.0) instead of sentinels.
        /// </summary>
        public string MeasurementUnit = "ks";
        public double UnitAmount = 1.0;
        public double PieceAmount = 1.0;
        public bool SupportPartialPacking = false;

        public bool DiscountsDisabled = false;
        public bool FreeShipping = false;

        public string EAN = String.Empty;
        public string ProductNo = String.Empty;
        /// <summary>
        /// An Int32 field kept separately from the bool FreeShipping above. The two are not linked
        /// by any code in this class.
        /// </summary>
        public int DBFreeShipping = Int32.MinValue;
        public bool Forbidden = false;
        public bool XMLForbidden = false;
        public DateTime NextSupply = DBEngine.DATETIME_NULL_VALUE;

        public bool Sign4 = false;
        public bool Sign5 = false;
        public bool Sign6 = false;
        public bool Sign7 = false;
        public bool Sign8 = false;
        public bool Sign9 = false;
        public bool Sign10 = false;
    	
        public double PriceInPoints = int.MinValue;
        /// <summary>
        /// Short fields such as this one and VATChargeMode start at 0, not at a MinValue sentinel.
        /// </summary>
        public short CanBuyForPoints = 0;
        public double PointsGain = int.MinValue;
        public int AGIDTemplateProduct = int.MinValue;

        public DateTime AmountInStoreValidOn = DBEngine.DATETIME_NULL_VALUE;
        public double ReservedAmount = int.MinValue;
        public double ProcessingOrdersAmount = int.MinValue;
        public DateTime ReservedFixedOn = DBEngine.DATETIME_NULL_VALUE;
        public short VATChargeMode = 0;

        public short InternationalSale = 0;
        public string Comment = String.Empty;
        public string IDES2 = String.Empty;
        public string ESData = String.Empty;
    }	
}
