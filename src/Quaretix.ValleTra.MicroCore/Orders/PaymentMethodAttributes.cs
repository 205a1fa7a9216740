using System;

namespace Quaretix.ValleTra.MicroCore.Orders
{
	#region PaymentMethodAttributes

	/// <summary>
	/// Structure stores basic and essential information about payment.
	/// </summary>
	public class PaymentMethodAttributes : Quaretix.ValleTra.MicroCore.ISObjectBaseAttributes
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public PaymentMethodAttributes()
		{
		}

        /// <summary>
        /// ReadPaymentMethodData fills this class by reflection over its public fields, including
        /// inherited ones. Each field needs a column of the same name from
        /// sp_read_PaymentMethodByExternalID, holding exactly the field's type (smallint for a
        /// short, bit for a bool), or the read fails with ferrDBException. Adding a public field
        /// therefore requires a matching column.
        /// </summary>
        public override void SetPrimaryKey(Int32 Value)
        {
            IDPaymentMethod = Value;
        }

		/// <summary>
		/// IDPaymentMethod is the key used by both primary key overrides.
		/// </summary>
		public override Int32 GetPrimaryKey()
		{
			return IDPaymentMethod;
		}


		/// <summary>
		/// ID of payment.<br/>
		/// This ID can be set by the owner (e.g. Statistics).
		/// </summary>
		public int IDPaymentMethod = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// Indicates whether this payment is currently available.
		/// </summary>
		public bool UsageEnabled = true;
		
		/// <summary>
		/// Gets or sets payment price.
		/// </summary>
		public double PaymentPrice = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets payment price with VAT.
		/// </summary>
		public double PaymentPriceWithVat = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets payment's discount
		/// </summary>
		public double PaymentDiscount = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID of Language-dependant table's record corresponding
		/// to the Payment's information about language.
		/// </summary>
		public int IDLanguageDependant = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// ID of the Currency table's record corresponding to the Payment's
		/// information about currency.
		/// </summary>
		public int IDCurrency = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID of the VATRate table's record corresponding to the Payment's
		/// information about VAT Rate.
		/// </summary>
		public int IDVATRate = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// Account type.
		/// </summary>
		public short AccountType = Quaretix.ValleTra.MicroCore.Accounts.AccountTypes.ANYBODY;
		
		/// <summary>
		/// ID of the payment this payment is related to.
		/// </summary>
		public int IDParentPayment = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Minimum price for which the payment is available.
		/// </summary>
		public double MinPrice = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// Maximum price for which the payment is available.
		/// </summary>
		public double MaxPrice = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// Payment type.
		/// </summary>
		public short PaymentType = PaymentTypes.CASH;
		
		/// <summary>
		/// Order, in which the payments are sorted.
		/// </summary>
		public int Ordering = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Indicates whether price is calculated with vat
		/// </summary>
		public bool MinMaxPriceWithVat = false;

		/// <summary>
		/// Indicates whether the payment method is query for payment state
		/// </summary>
		public bool QueryForPaymentState = false;
	}

	#endregion PaymentMethodAttributes

}
