namespace Quaretix.ValleTra.MicroCore.Catalogue.Levels
{
	/// <summary>
	/// Datová struktura popisující úroveň katalogu.
	/// </summary>
	public struct LevelData
	{
		/// <summary>
		/// A level combines the common object data, its URL references and its level attributes.
		/// </summary>
		public Bases.ISObjectData ISObjectData;
    public URLReferenceHolderData URLReferenceHolderData;
    public LevelAttributes Level;
	}
}
