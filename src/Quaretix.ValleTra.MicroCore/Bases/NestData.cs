namespace Quaretix.ValleTra.MicroCore.Bases
{
	/// <summary>
	///	struktura popisujici gnezdice
	/// </summary>
	public struct NestData
	{
		/// <summary>
		/// This struct holds only the nest attributes and carries nothing else.
		/// </summary>
		public NestAttributes Nest;	
	}
}
