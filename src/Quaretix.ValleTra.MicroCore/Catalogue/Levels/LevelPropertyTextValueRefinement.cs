namespace Quaretix.ValleTra.MicroCore.Catalogue.Levels
{
	/// <summary>
	/// Atributy popisující úrovně zpřesnění textové vlastnosti.
	/// </summary>
	public struct LevelPropertyTextValueRefinement
	{
		public string NoAttributesAtATime;
		/// <summary>
		/// These two keys link a level refinement to a property text value.
		/// </summary>
		public int IDLevelPropertyRefinement;
		public int IDPropertyTextValue;
	}
}
