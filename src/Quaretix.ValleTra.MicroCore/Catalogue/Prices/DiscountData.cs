/*
 * Pairs a discount's attributes with the IS object data for the same discount.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
  using Quaretix.ValleTra.MicroCore;
  using Quaretix.ValleTra.MicroCore.Bases;

  public struct DiscountData
  {
    public DiscountAttributes Discount;
    public ISObjectData ISObjectData;
  }
}
