/*
 * Lists the price list kinds, with unassigned for none of the three defaults.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
  public enum EnumPriceListType
  {
    default_buying,
    default_end,
    default_recommended_end,
    unassigned
  };
}
