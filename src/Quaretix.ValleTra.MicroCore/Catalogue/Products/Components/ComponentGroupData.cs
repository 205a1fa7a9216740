/*
 * Bundles component group attributes with the IS object data that describes the same group.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products.Components
{
  using Quaretix.ValleTra.MicroCore;
  using Quaretix.ValleTra.MicroCore.Bases;

  public struct ComponentGroupData
  {
    public ComponentGroupAttributes ComponentGroup;
    public ISObjectData ISObjectData;
  }
}
