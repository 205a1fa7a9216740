/*
 * Holds the serializable base attributes of a catalogue product, keyed by IDProductBase through
 * the primary-key overrides.
 */
using System;
using Quaretix.ValleTra.DatabaseLayer;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    /// <summary>
    /// ! Reprezentuje prvek Produkt v datovém modelu Katalogu
    /// </summary>
    [Serializable]
    public class ProductBaseAttributes : BaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDProductBase;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDProductBase = Value;
        } // SetPrimaryKey

        /// <summary>
        /// CatalogueNumber starts as the empty string rather than null, and Type and Kind start at
        /// 0, so none of them signal an unset value.
        /// </summary>
        public int IDProductBase = int.MinValue;
        public string CatalogueNumber = string.Empty;
        public short Type = 0;
        public short Kind = 0;
        /// <summary>
        /// Guarantee and DeliveryTime start at 24 and 7 rather than at a sentinel, so a new record
        /// carries these values unless they are overwritten.
        /// </summary>
        public double Guarantee = 24;
        public double DeliveryTime = 7;
        public double PiecesInPackage = int.MinValue; //unit -  [ks]
        public bool AlwaysSeparatePack = false;
        public bool AllInOnePack = false;
        /// <summary>
        /// PiecesInPackage and Number1 to Number5 start at int.MinValue, held as the double
        /// -2147483648, and the dates start at DBEngine.DATETIME_NULL_VALUE. This keeps untouched
        /// fields distinct from real zeros and real dates.
        /// </summary>
        public double Number1 = int.MinValue;
        public double Number2 = int.MinValue;
        public double Number3 = int.MinValue;
        public double Number4 = int.MinValue;
        public double Number5 = int.MinValue;
        public DateTime Date1 = DBEngine.DATETIME_NULL_VALUE;
        public DateTime Date2 = DBEngine.DATETIME_NULL_VALUE;
        public DateTime Date3 = DBEngine.DATETIME_NULL_VALUE;
    } // ProductBaseAttributes
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
