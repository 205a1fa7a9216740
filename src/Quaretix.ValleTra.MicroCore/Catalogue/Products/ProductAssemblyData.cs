/*
 * Wraps product assembly attributes in one data structure.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
  using Quaretix.ValleTra.MicroCore;

  public struct ProductAssemblyData
  {
    public ProductAssemblyAttributes ProductAssembly;
  }
}
