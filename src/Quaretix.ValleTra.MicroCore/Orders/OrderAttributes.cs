using System;

namespace Quaretix.ValleTra.MicroCore.Orders
{
	#region OrderAttributes
	
	/// <summary>
	/// This structure contains information about order.
	/// </summary>
	[Serializable]
	public class OrderAttributes : Quaretix.ValleTra.MicroCore.ISObjectBaseAttributes
	{
		/// <summary>
		/// Constructor of the structure.
		/// </summary>
		public OrderAttributes()
		{
		}

		/// <summary>
		/// IDOrder is the primary key, so setting it here is the same as assigning the field. The
		/// class is [Serializable], so BinaryFormatter stores every field below; a field added
		/// without OptionalField makes data written earlier fail to deserialize.
		/// </summary>
		public override void SetPrimaryKey(int Value)
		{
			IDOrder = Value;
		}

		/// <summary>
		/// Returns BaseAttributes.NULL_VALUE until an ID has been set, because IDOrder starts at
		/// that value.
		/// </summary>
		public override int GetPrimaryKey()
		{
			return IDOrder;
		}


		/// <summary>
		/// ID of order.<br/>
		/// This ID can be set by the owner (e.g. Statistics).
		/// </summary>
		public int IDOrder = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets a number of the document.
		/// </summary>
		public string DocumentNumber = string.Empty;

		/// <summary>
		/// Gets or sets a thema of the document.
		/// </summary>
		public string SubjectInfo = string.Empty;

		/// <summary>
		/// Gets or sets a date and time of the creation of this order.
		/// </summary>
		public DateTime CreatedOn = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;

		/// <summary>
		/// Gets or sets a date and time of the acceptance of this order.
		/// </summary>
		public DateTime AcceptedOn = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;
		
		/// <summary>
		/// Gets or sets a date and time of the order's executing.
		/// </summary>
		public DateTime ExecutedOn = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;

		/// <summary>
		/// Gets or sets a date and time of the terminating of the possibility of cancelling the order.
		/// </summary>
		public DateTime CancelPossibleTill = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;

		/// <summary>
		/// Gets or sets a date and time when he order expires.
		/// </summary>
		public DateTime ExpiresOn = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;

		/// <summary>
		/// Gets or sets a state of the order.
		/// </summary>
		public short OrderState = OrderStates.INTERNAL_STATE_ORDER_CREATED;

		/// <summary>
		/// Gets or sets a date and time of setting state of this order.
		/// </summary>
		public DateTime DateStateChanged = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;

		/// <summary>
		/// Gets or sets a state of that the order have been cancelled.
		/// </summary>
		public bool CancelRequested = false;

		/// <summary>
		/// Gets or sets a state of that the order have been cancelled because of merging.
		/// </summary>
		public bool CancelDueToMergeRequested = false;

		/// <summary>
		/// Indicates that the order was requested to be executed
		/// after the execution of another order.
		/// 
		/// ID_merged_order then indicates the order
		/// after whose execution this order is to be executed.
		/// </summary>
		public bool SequentialExecutionRequested = false;

		/// <summary>
		/// Indicates that this order has been executed sequentially
		/// (i.e. after another order).
		/// 
		/// ID_merged_order then indicates the order
		/// after whose execution this one has been executed.
		/// 
		/// If the ID_merged_order is null,
		/// this order had to be executed sequentially,
		/// but the Quaretix.ValleTra.Repairers.UnexecutedProductReducer
		/// wasn't running when this order was completed.
		/// </summary>
		public bool ExecuteSequentially = false;

		/// <summary>
		/// Gets or sets a flag, whether the order has been accounted.
		/// </summary>
		public bool Accounted = false;

		/// <summary>
		/// Gets or sets a rate of change of currency in a moment.<br/>
		/// The relation about exchange puts down values of factor counted
		/// of the currency. This factor is wrote into field.
		/// </summary>
		public double ExchangeRateUsedForConversion = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets a comment to order.
		/// </summary>
		public string Comment = string.Empty;

		/// <summary>
		/// Gets or sets the final price of products (which have been
		/// translatedinto the currency the customer chose)
		/// compounding from all products in the basket.<br/>
		/// This value doesn't include any postage nor packing or payment.
		/// It is computed before entering the Quaretix.ValleTra.Filters.MergeProductPricesHistoryFilter.
		/// </summary>
		public double CustomerPrice = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final price of products (which have been
		/// translatedinto the currency the customer chose) with VAT compounding
		/// from all products in the basket.<br/>
		/// This value doesn't include any postage nor packing or payment.
		/// It is computed before entering the Quaretix.ValleTra.Filters.MergeProductPricesHistoryFilter.
		/// </summary>
		public double CustomerPriceWithVAT = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the customer priceincluding the costs of 
		/// postage and packing of the delivery method that the customer 
		/// chose in the currency that the customer chose.
		/// </summary>
		public double CustomerPriceAndPostagePacking = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the customer price with VAT including the costs of
		/// postage and packing of the delivery method that the customer 
		/// chose in the currency that the customer chose.
		/// </summary>
		public double CustomerPriceAndPostagePackingWithVAT = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the customer price including the costs of 
		/// postage and packing of the delivery method and payment
		/// that the customer chose in the currency that the customer chose.
		/// .
		/// </summary>
		public double CustomerPriceAndPayment = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the customer price with VAT including the costs of
		/// postage and packing of the delivery method and payment that the customer 
		/// chose in the currency that the customer chose.
		/// </summary>
		public double CustomerPriceAndPaymentWithVAT = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final merchant price of products (which have
		/// been translatedinto the merchant's main currency)
		/// compounding from all products in the basket.<br/>
		/// This value doesn't include any postage nor packing nor payment.
		/// </summary>
		public double MerchantPrice = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final merchant price of products (which have
		/// been translatedinto the merchant's main currency)
		/// compounding from all products in the basket.<br/>
		/// This value doesn't include any postage nor packing nor payment.
		/// It is computed before entering the Quaretix.ValleTra.Filters.MergeProductPricesHistoryFilter.
		/// </summary>
		public double MerchantPriceWithVAT = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final merchant price including the merchant costs of 
		/// postage and packing of the delivery that the customer chose
		/// in the currency that the merchant's main currency.
		/// </summary>
		public double MerchantPriceAndPostagePacking = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final merchant price with VAT including the costs of
		/// postage and packing merchant's delivery method in merchant's currency.
		/// </summary>
		public double MerchantPriceAndPostagePackingWithVAT = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final merchant price including the merchant costs of 
		/// postage and packing and payment of the delivery and payment that the 
		/// customer chose in the currency that the merchant's main currency.
		/// </summary>
		public double MerchantPriceAndPayment = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets the final merchant price with VAT including the costs
		/// of the postage and packing and payment merchant's delivery method in
		/// merchant's currency.
		/// </summary>
		public double MerchantPriceAndPaymentWithVAT = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID of the Currency table's record corresponding to the currency that
		/// customer selected.
		/// </summary>
		public int IDCurrency = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID of the Currency table's record corresponding to the merchant's
		/// main currency.
		/// </summary>
		public int IDRootCurrency = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID of the account that placed the order.
		/// </summary>
		public int IDOrderingAccount = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets an ID of the partner's account that recruited that customer.
		/// 
		/// Copyright of the account is tested during the acceptance of the order. When
		/// customer selects the address to send the order the other account,
		/// the ID_account_partner is changed according to the copyright's check.
		/// </summary>
		public int IDAccountPartner = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID of the order to which this one has been merged. <br/>
		/// See Quaretix.ValleTra.Filters.OrderMergingFilter class's documentation.
		/// </summary>
		public int IDMergingOrder = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID_account_delivery
		/// </summary>
		public int IDDeliveryAddress = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID_account_invoice
		/// </summary>
		public int IDInvoiceAddress = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Inner state of the order
		/// </summary>
		public int InnerOrderState = MicroCore.Orders.OrderInnerStates.TEMPORARY;
		
		/// <summary>
		/// Previous inner state of the order
		/// </summary>
		public int PreviousInnerOrderState = MicroCore.Orders.OrderInnerStates.TEMPORARY;
		
		/// <summary>
		/// Says whether the ordered product
		/// can be delivered later than it's stated at DeliveryTime
		/// </summary>
		public bool PreOrder = false;

		
		/// <summary>
		/// Extra payment that is not fixed by the supplier of the order, stored in
		/// a language-independant string. E.g., it stores a BoxItData that
		/// represents a cash on delivery charge.
		/// </summary>
		public string ExtraPay = string.Empty;
		
		/// <summary>
		/// LanguageCode
		/// </summary>
		public string LanguageCode = string.Empty;

		/// <summary>
		/// IP address of the user that created the file.
		/// </summary>
		public string IPAddress = string.Empty;
		
		/// <summary>
		/// ID of the auction transaction that produced this order (if relevant).
		/// </summary>
		public int IDAuctionTransaction = BaseAttributes.NULL_VALUE;
		
		/// <summary>
		/// ID of the auction provider (if relevant).
		/// </summary>
		public int IDAuctionProvider = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gets or sets an ID of the visit when this order have been created.
		/// </summary>
		public long IDVisit = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Domain
		/// </summary>
		public string Domain = string.Empty;

		/// <summary>
		/// Report
		/// </summary>
		public string Report = string.Empty;

		/// <summary>
		/// Used points
		/// </summary>
		public double UsedPoints = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Gained points
		/// </summary>
		public double GainedPoints = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Value of discounts from volume table
		/// </summary>
		public double VolumeDiscountValue = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Value of other discounts
		/// </summary>
		public double OtherDiscountsValue = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Value of discounts from volume table with vat
		/// </summary>
		public double VolumeDiscountValueWithVat = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Value of other discounts with vat
		/// </summary>
		public double OtherDiscountsValueWithVat = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// Flag for the order created by admin
		/// </summary>
		public bool CreatedByAdmin = false;

		/// <summary>
		/// Flag of order created by the reseller without VAT
		/// </summary>
		public bool VATFree = false;

		/// <summary>
		/// Verification of step of VAT rules for VAT free orders
		/// </summary>
		public string VATInfo = string.Empty;

		/// <summary>
		/// Name of customer origin country
		/// </summary>
		public string CountryByIP = string.Empty;

		/// <summary>
		/// Customer origin country by VAT rules
		/// </summary>
		public int IDVATCountry = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// if is necessary to report order to EET sys
		/// </summary>
		public bool IsEETDue = false;

		/// <summary>
		/// Entered an optional remark (EETService class RequestData.PrevodRadek)
		/// Contains punctuation signs and is not encrypted by public key (maximum 100 characters)
		/// </summary>
		public string EETRemark = string.Empty;

		/// <summary>
		/// ID_personal_data_holder
		/// </summary>
		public int IDPersonalDataHolder = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// ID_aux_personal_data_holder
		/// </summary>
		public int IDAuxPersonalDataHolder = BaseAttributes.NULL_VALUE;

		/// <summary>
		/// External order identifier
		/// </summary>
		public string ExternalOrderId = string.Empty;

		/// <summary>
		/// If the order has IsChangedByMerchant states
		/// </summary>
		public bool IsChangedByMerchant = false;

		/// <summary>
		/// Changed By Merchant on
		/// </summary>
		public DateTime ChangedByMerchantOn = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;

		/// <summary>
		/// Zpráva pro kupujícího
		/// </summary>
		public string MessageForCustomer = string.Empty;
	}
	
	#endregion OrderAttributes

}
