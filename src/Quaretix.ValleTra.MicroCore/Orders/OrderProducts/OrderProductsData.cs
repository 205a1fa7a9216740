/*
 * Value-type records for ordered products. An ordered product and a component of it both combine
 * product base data with the ordered-product base wrapper, then add their own attributes. A flat
 * record holds a decided property's name and chosen text.
 */
namespace Quaretix.ValleTra.MicroCore.Orders.OrderProducts
{
    using Quaretix.ValleTra.MicroCore.Catalogue.Products;

    /// <summary>
    ///     Pro šablonu OrderedProductComponent.xml
    /// </summary>
    public struct CompOfOrderedProductData
    {
        public ProductBaseData ProductBaseData;
        /// <summary>
        /// OrderedProductData holds this same wrapper, so in both records the shared base
        /// attributes are read through OrderedProductBaseData.OrderedProductBase.
        /// </summary>
        public OrderedProductBaseData OrderedProductBaseData;
        public ComponentOfOrderedProductAttributes ComponentOfOrderedProduct;
    }

    /// <summary>
    ///     Pro šablonu DecidedProductPropertyLangAttrs.xml
    /// </summary>
    public struct DecidedProductPropertyLangAttrs
    {
        /// <summary>
        /// In a default-initialised struct both strings are null and all four integer IDs are 0, so
        /// an unset record cannot be told apart from one with zero keys.
        /// </summary>
        public string Name;
        public string ChosenTextValue;
        public int IDDecidedProductProperty;
        public int IDOrderedProductBase;
        public int IDProperty;
        public int IDLanguage;
    }

    /// <summary>
    ///     Pro šablonu OrderedProduct.xml
    /// </summary>
    public struct OrderedProductData
    {
        public ProductBaseData ProductBaseData;
        public OrderedProductBaseData OrderedProductBaseData;
        public OrderedProductAttributes OrderedProduct;
    }

    /// <summary>
    ///     Pro šablonu OrderedProductBase.xml
    /// </summary>
    public struct OrderedProductBaseData
    {
        public OrderedProductBaseAttributes OrderedProductBase;
    }

}
