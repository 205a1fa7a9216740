/*
 * Wraps the product base attributes in their own data structure.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
  using Quaretix.ValleTra.MicroCore;
  using Quaretix.ValleTra.MicroCore.Bases;

  public struct ProductBaseData
  {
    public ProductBaseAttributes ProductBase;
  }
}
