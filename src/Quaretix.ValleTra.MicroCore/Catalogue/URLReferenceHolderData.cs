namespace Quaretix.ValleTra.MicroCore.Catalogue
{
  /// <summary>
  /// Datová struktura popisující vazbu dat URL a URLReference.
  /// </summary>
  public struct URLReferenceHolderData
  {
    /// <summary>
    /// Wraps only the holder, whose ID is the one URL references point to.
    /// </summary>
    public URLReferenceHolder URLReferenceHolder;
  }
}
