namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
	// The price modules that PricesModule hands out; nothing calls a member of them yet.
	public class CurrencyModule : BaseModule
	{
		public CurrencyModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class DiscountModule : BaseModule
	{
		public DiscountModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	/// <summary>
	/// Currency and discount add no fields beyond ISObjectBaseAttributes.
	/// </summary>
	public class CurrencyAttributes : ISObjectBaseAttributes
	{
	}

	public class DiscountAttributes : ISObjectBaseAttributes
	{
	}
}
