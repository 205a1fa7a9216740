using System;

namespace Quaretix.ValleTra.MicroCore.Orders
{
	#region PaymentMethodMerchantAttrsAttributes

	/// <summary>
	/// This structure contains information about the "additional properties" of payment
	/// they are free of ID of owners.
	/// </summary>
	public class PaymentMethodMerchantAttrsAttributes : Quaretix.ValleTra.MicroCore.BaseAttributes
	{
		/// <summary>
		/// One name/value property of a payment method, keyed by IDRow, with IDPaymentMethod
		/// pointing at its owner. Both IDs start at BaseAttributes.NULL_VALUE and the text fields
		/// at string.Empty.
		/// </summary>
		public override void SetPrimaryKey(System.Int32 Value)
		{
			IDRow = Value;
		}

		public override Int32 GetPrimaryKey()
		{
			return IDRow;
		}

		
		public int IDRow = BaseAttributes.NULL_VALUE;
		/// <summary>
		/// Name of the property.
		/// </summary>
		public string Name = string.Empty;

		/// <summary>
		/// Value of the property.
		/// </summary>
		public string Value = string.Empty;
		
		/// <summary>
		/// ID_payment_product
		/// </summary>
		public int IDPaymentMethod = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public PaymentMethodMerchantAttrsAttributes()
		{
		}
	}
	
	#endregion PaymentMethodMerchantAttrsAttributes
}
