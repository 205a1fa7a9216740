/*
 * Holds three integer identifiers that tie a component group name to other records.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products.Components
{
  public struct ComponentGroupName
  {
    public int IDComponentGroupName;
    public int IDLanguageDependant;
    public int IDISObject;
  }
}
