namespace Quaretix.ValleTra.MicroCore.Catalogue
{
	/// <summary>
	/// Atributy popisující provozovnu e-shopu.
	/// </summary>
	public struct Storeroom
	{
		/// <summary>
		/// Both IDs default to zero, not to the int.MinValue used by RoleAttributes.
		/// </summary>
		public int IDStoreroom;
		public int IDISObject;
	}

	/// <summary>
	/// Datová struktura popisující provozovnu e-shopu.
	/// </summary>
	public struct StoreroomData
	{
		public Bases.ISObjectData ISObjectData;
		public Storeroom Storeroom;
	}
}
