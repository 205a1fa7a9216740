namespace Quaretix.ValleTra.MicroCore.Catalogue.Levels
{
	/// <summary>
	/// Atributy popisující úroveň zpřesnění vlastnosti.
	/// </summary>
	public struct LevelPropertyRefinement
	{
		/// <summary>
		/// These are plain integer keys, so a default struct leaves every ID at zero.
		/// </summary>
		public int IDLevelPropertyRefinement;

		public int IDPropertyBase;

		public int IDLevel;

		public int IDProperty;
	}
}
