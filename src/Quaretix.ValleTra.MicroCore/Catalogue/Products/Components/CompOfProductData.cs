/*
 * Combines a product's base data with its component-of-product attributes in one value.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products.Components
{
  using Quaretix.ValleTra.MicroCore;

  public struct CompOfProductData
  {
    public ProductBaseData ProductBaseData;
    public ComponentOfProductAttributes ComponentOfProduct;
  }
}
