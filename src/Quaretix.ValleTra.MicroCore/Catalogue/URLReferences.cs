namespace Quaretix.ValleTra.MicroCore.Catalogue
{
  /// <summary>
  /// Atributy popisující URL
  /// </summary>
  public struct URLReference
  {
    public int IDURLReference;
    public string Icon;
    public short ReferenceType;
    public short DisplayText;
    /// <summary>
    /// Foreign key to URLReferenceHolder, so references sharing this value belong to one holder.
    /// </summary>
    public int IDURLReferenceHolder;
  }

  /// <summary>
  /// Atributy popisující vazbu dat URL a URLReference
  /// </summary>
  public struct URLReferenceHolder
  {
    public int IDURLReferenceHolder;
  }

  /// <summary>
  /// Atributy popisující lokalizovatelná data URL a URLReference
  /// </summary>
  public struct URLReferenceLangAttrs
  {
    public string Description;
    public string URLAddress;
    public int IDURLReference;
    /// <summary>
    /// Localized text is keyed by both the reference and the language.
    /// </summary>
    public int IDLanguage;
  }
}
