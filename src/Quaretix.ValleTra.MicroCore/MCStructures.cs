/*
 * Wraps language-dependent attributes in one data structure.
 */
namespace Quaretix.ValleTra.MicroCore
{
  public struct LangDependantData
  {
    public LanguageDependantAttributes LanguageDependant;
  }
}
