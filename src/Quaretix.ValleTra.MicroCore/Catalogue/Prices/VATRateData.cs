namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
	using Quaretix.ValleTra.MicroCore;

	/// <summary>
	/// Datová struktura popisující sazbu DPH.
	/// </summary>
	public struct VATRateData
	{		
		/// <summary>
		/// Pairs the common object data with the VAT rate attributes.
		/// </summary>
		public Bases.ISObjectData ISObjectData;
		public VATRateAttributes VATRate;
	}
}
