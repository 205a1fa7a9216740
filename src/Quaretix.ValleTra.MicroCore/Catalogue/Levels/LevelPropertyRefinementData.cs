namespace Quaretix.ValleTra.MicroCore.Catalogue.Levels
{
	using Quaretix.ValleTra.MicroCore.Catalogue.Properties;

	/// <summary>
	/// Datová struktura popisující úroveň zpřesnění vlastnosti.
	/// </summary>
	public struct LevelPropertyRefinementData
	{
		/// <summary>
		/// Pairs the base property data with the refinement keys for a level.
		/// </summary>
		public PropertyBaseData PropertyBaseData;

		public LevelPropertyRefinement LevelPropertyRefinement;
	}
}
