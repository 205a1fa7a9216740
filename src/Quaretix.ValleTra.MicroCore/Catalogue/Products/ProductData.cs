/*
 * Gathers a product's IS object data, base data, URL reference holder and product attributes in
 * one structure.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
  using Quaretix.ValleTra.MicroCore;
  using Quaretix.ValleTra.MicroCore.Bases;

  public struct ProductData
  {		
    public ISObjectData ISObjectData;

    public ProductBaseData ProductBaseData;
    public URLReferenceHolderData URLReferenceHolderData;
    public ProductAttributes Product;

	}
}
