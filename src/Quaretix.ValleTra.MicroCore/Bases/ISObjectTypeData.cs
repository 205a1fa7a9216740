namespace Quaretix.ValleTra.MicroCore.Bases
{
	/// <summary>
	/// Datová struktura popisující typ entity.
	/// </summary>
	public struct ISObjectTypeData
	{		
		/// <summary>
		/// This struct holds only the type attributes and adds no other data.
		/// </summary>
		public ISObjectTypeAttributes ISObjectType;
	}
}
