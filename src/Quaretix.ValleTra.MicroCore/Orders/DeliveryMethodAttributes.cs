/*
 * Holds one delivery-method record as public fields, keyed by IDDeliveryMethod through
 * GetPrimaryKey and SetPrimaryKey. Ids and the double limits and prices all start at
 * DBEngine.INT_NULL_VALUE, with the doubles converted implicitly from that int. An unset limit is
 * therefore that sentinel, not zero, and code testing for "no limit" has to compare against it.
 * The short type and mode fields start at 0, and UsageEnabled starts as true.
 */
namespace Quaretix.ValleTra.MicroCore.Orders
{
	public class DeliveryMethodAttributes : ISObjectBaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDDeliveryMethod;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDDeliveryMethod = Value;
		}

		public int IDDeliveryMethod = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDParentDelivery = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public bool UsageEnabled = true;
		public bool MustSetPostageAndPackingPrices = false;
		public bool AlwaysUsePostageLumpPrice = false;
		public short PostageIntervalsBy = 0;
		/// <summary>
		/// The int sentinel converts to double exactly, so an equality test against INT_NULL_VALUE
		/// still recognises an unset price.
		/// </summary>
		public double PackingLumpPrice = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public double PackingLumpPriceWithVAT = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public bool AlwaysUsePackingLumpPrice = false;
		public short PackingIntervalsBy = 0;
		public int IDPackingVATRate = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDPostageVATRate = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDPackingCurrency = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDPostageCurrency = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDLanguageDependant = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		/// <summary>
		/// The weight, price and size bounds all share the sentinel, so a range check must treat
		/// that value as "no bound" rather than a real number.
		/// </summary>
		public double MaxWeight = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public double MinWeight = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public double MaxPrice = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public double MinPrice = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public short AccountType = 0;
		public short DeliveryType = 0;
		public int Ordering = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public short UsageWithProductKinds = 0;
		/// <summary>
		/// The allowed and disabled product-kind values are ints, each paired with its own short
		/// mode field that starts at 0.
		/// </summary>
		public int AllowedForProductKinds = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public short AllowedForProductKindsMode = 0;
		public int DisabledForProductKinds = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public short DisabledForProductKindsMode = 0;
		public bool PostageByParcels = false;
		public double MinSize = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public double MaxSize = DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public short MinMaxSizeType = 0;
		public short IntervalBordersType = 0;
	}
}
