namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
  using Quaretix.ValleTra.MicroCore;
  using Quaretix.ValleTra.MicroCore.Bases;

  /// <summary>
  /// Struktura popisující měnu včetně jazykově závislých dat.
  /// </summary>
  public struct CurrencyData
  {		
    /// <summary>
    /// The language-dependent data is kept apart from both the currency attributes and the common
    /// object data.
    /// </summary>
    public LangDependantData LanguageDependantData;
    public CurrencyAttributes Currency;
    public ISObjectData ISObjectData;
  }
}
