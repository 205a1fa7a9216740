/*
 * Integration tests that run the order, payment-method and ordered-product modules of the shared
 * MicroCoreModule against a real PostgreSQL database. Each test seeds rows with raw SQL through
 * the DatabaseFixture and calls one module method. It then checks the returned status and ref
 * values, or reads the stored rows back with a scalar query. Rows are never cleaned up, so each
 * test uses its own hard-coded ids. Modules report through either RESULT_STATE values, plain ints
 * or MicroCoreErrors codes, and each assertion uses the family its method returns.
 */
using System;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Catalogue.Products;
using Quaretix.ValleTra.MicroCore.Orders;
using Quaretix.ValleTra.MicroCore.Orders.OrderProducts;
using Xunit;

namespace MicroCore.Tests
{
	/// <summary>
	/// Joins the xUnit "db" collection, which shares one DatabaseFixture across its classes and
	/// runs their tests one at a time.
	/// </summary>
	[Collection("db")]
	public class OrdersTests
	{
		readonly DatabaseFixture _db;
		readonly MicroCoreModule _micro;

		public OrdersTests(DatabaseFixture db)
		{
			_db = db;
			// The module comes from the fixture, so every test works on one instance, and any
			// state it holds, such as an opened key, carries over between tests.
			_micro = db.Micro;
		}

		/// <summary>
		/// Runs SQL that must yield one int scalar, typically a RETURNING id. The unboxing cast
		/// throws InvalidCastException if the column comes back as a bigint or any other type.
		/// </summary>
		int Insert(string sql)
		{
			return (int)_db.Scalar(sql);
		}

		/// <summary>
		/// Resolves a column index through ColumnMapping after lower-casing the name, so callers
		/// can pass the mixed-case names used in the SQL: "ID_order" is looked up as "id_order".
		/// </summary>
		static object Column(BaseData data, string name)
		{
			return data.Data[data.Data.ColumnMapping[name.ToLower()]];
		}

		[Fact]
		public void ReadOrderPaymentByVarSymbol()
		{
			// Both payments share the var symbol 'VS81' and differ only in ID_payment, so the read
			// must also filter by payment. Payment 82 picks order 8102, and payment 83 matches no
			// row, which yields DBITEMNOTEXISTS rather than an empty FINISHED.
			_db.Execute("INSERT INTO OrderPayment (ID_order, ID_payment, var_symbol) VALUES (8101, 81, 'VS81'), (8102, 82, 'VS81')");
			BaseData data = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Orders.Order.ReadOrderPaymentByVarSymbol("VS81", 82, ref data, "sp_read_OrderPaymentByVarSymbol"));
			Assert.Equal(8102, Column(data, "ID_order"));
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.Orders.Order.ReadOrderPaymentByVarSymbol("VS81", 83, ref data, "sp_read_OrderPaymentByVarSymbol"));
		}

		[Fact]
		public void ReadOrderPaymentByTransactionIdWithoutVarSymbol()
		{
			_db.Execute("INSERT INTO OrderPayment (ID_order, ID_payment, var_symbol, transaction_id) VALUES (8201, 84, 'VS82', 'TX82')");
			BaseData data = null;
			// The var symbol argument is null, yet the row is found by transaction id and payment
			// 84 alone, and its stored var symbol still comes back in the result.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Orders.Order.ReadOrderPaymentByTransactionId("TX82", null, 84, ref data, "sp_read_OrderPaymentByTransactionId"));
			Assert.Equal(8201, Column(data, "ID_order"));
			Assert.Equal("VS82", Column(data, "var_symbol"));
		}

		[Fact]
		public void ReadOrderByPersonalDataHolderWithProtectedData()
		{
			// orders of holder 8401 by account 8402 of group 8403; the subject info is encrypted by key OrdersKey
			_db.Execute("INSERT INTO SymmetricKey VALUES ('OrdersKey', 'OrdersCert', pgp_sym_encrypt('orders secret', 'pw84')); " +
				"INSERT INTO Account_in_account_group (IDAccount, IDAccountGroup) VALUES (8402, 8403); " +
				"INSERT INTO Orders (document_number, subject_info, ID_account, ID_personal_data_holder) VALUES " +
				"('D84', pgp_sym_encrypt('Jan Novak', 'orders secret'), 8402, 8401), ('D84b', convert_to('Eva Dvorak', 'UTF8'), 8402, 8411)");
			OrderModule orders = _micro.Orders.Order;
			BaseData data = null;
			// The key has to be opened on this module before the protected read. With it open,
			// subject_info comes back decrypted to the plain name.
			orders.OpenKey("OrdersKey", "OrdersCert", "pw84");
			Assert.Equal(RESULT_STATE.FINISHED, orders.ReadOrderByPersonalDataHolder(8401, 8403, ref data, "sp_read_OrderByPersonalDataHolder", true, "OrdersKey"));
			Assert.Equal("D84|Jan Novak", Column(data, "document_number") + "|" + Column(data, "subject_info"));
			orders.CloseKey("OrdersKey");
			// After CloseKey the same protected read still reports FINISHED, but the encrypted
			// column comes back as DBNull instead of text.
			Assert.Equal(RESULT_STATE.FINISHED, orders.ReadOrderByPersonalDataHolder(8401, 8403, ref data, "sp_read_OrderByPersonalDataHolder", true, "OrdersKey"));
			Assert.Equal(DBNull.Value, Column(data, "subject_info"));

			// With protection off and no key name, holder 8411's row, stored as plain UTF-8 bytes,
			// comes back as a string.
			Assert.Equal(RESULT_STATE.FINISHED, orders.ReadOrderByPersonalDataHolder(8411, 8403, ref data, "sp_read_OrderByPersonalDataHolder", false, null));
			Assert.Equal("Eva Dvorak", Column(data, "subject_info"));
			// Account 8402 is seeded only in group 8403, so asking through group 8404 gives
			// ACCOUNTNOTFOUND instead of an empty result.
			Assert.Equal(RESULT_STATE.ACCOUNTNOTFOUND, orders.ReadOrderByPersonalDataHolder(8401, 8404, ref data, "sp_read_OrderByPersonalDataHolder", false, null));
		}

		[Fact]
		public void ReadOrderISObjectID()
		{
			int orderID = Insert("INSERT INTO Orders (document_number, ID_IS_object) VALUES ('D83', 8301) RETURNING ID_order");
			int isObjectID = 0;
			// This method returns a plain int status, so the expected RESULT_STATE is cast to int
			// for the comparison.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Orders.Order.ReadOrderISObjectID(orderID, ref isObjectID));
			Assert.Equal(8301, isObjectID);
		}

		[Fact]
		public void ReadDeliveryMethodISObjectID()
		{
			int id = Insert("INSERT INTO DeliveryMethod (IDISObject) VALUES (8401) RETURNING IDDeliveryMethod");
			int isObjectID = 0;
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Orders.DeliveryMethod.ReadDeliveryMethodISObjectID(id, ref isObjectID));
			Assert.Equal(8401, isObjectID);
		}

		/// <summary>
		/// Inserts a payment method with fixed values and IDLanguageDependant set to isObjectID +
		/// 1, and returns its id. For example, 8511 stores 8512, which a later test asserts. Other
		/// tests read back the price 99.5, the two flags and PaymentType 3.
		/// </summary>
		int PaymentMethod(int isObjectID)
		{
			return Insert("INSERT INTO PaymentMethod (IDISObject, UsageEnabled, PaymentPrice, IDLanguageDependant, AccountType, PaymentType, MinMaxPriceWithVat) " +
				"VALUES (" + isObjectID + ", false, 99.5, " + (isObjectID + 1) + ", 2, 3, true) RETURNING IDPaymentMethod");
		}

		[Fact]
		public void ReadPaymentMethodISObjectID()
		{
			int id = PaymentMethod(8501);
			int isObjectID = 0;
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.PaymentMethod.ReadPaymentMethodISObjectID(id, ref isObjectID));
			Assert.Equal(8501, isObjectID);
		}

		[Fact]
		public void ReadPaymentMethodLangDependantID()
		{
			int id = PaymentMethod(8511);
			int langDependantID = 0;
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.PaymentMethod.ReadPaymentMethodLangDependantID(id, ref langDependantID));
			Assert.Equal(8512, langDependantID);

			// a read failing on a NULL column leaves the module usable
			int nullID = Insert("INSERT INTO PaymentMethod (IDISObject) VALUES (8513) RETURNING IDPaymentMethod");
			// This row leaves IDLanguageDependant NULL, and that read reports ferrDBException. The
			// repeated read with the good id then overwrites langDependantID with 8512 again.
			Assert.Equal(MicroCoreErrors.ferrDBException, _micro.Orders.PaymentMethod.ReadPaymentMethodLangDependantID(nullID, ref langDependantID));
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.PaymentMethod.ReadPaymentMethodLangDependantID(id, ref langDependantID));
			Assert.Equal(8512, langDependantID);
		}

		[Fact]
		public void ReadPaymentMethodDataByExternalID()
		{
			// The IS object gets the text ExternalID '8601' in nest 86. The read below passes the
			// number 8601 and the nest, so the lookup goes through the IS object rather than the
			// payment method id.
			int isObjectID = Insert("INSERT INTO IS_object (ExternalID, IDNest) VALUES ('8601', 86) RETURNING IDISObject");
			int id = PaymentMethod(isObjectID);
			PaymentMethodData data = new PaymentMethodData();
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.PaymentMethod.ReadPaymentMethodData(8601, 86, -1, ref data));
			Assert.Equal(id, data.PaymentMethod.IDPaymentMethod);
			Assert.Equal(isObjectID, data.PaymentMethod.IDISObject);
			Assert.Equal(99.5, data.PaymentMethod.PaymentPrice);
			Assert.False(data.PaymentMethod.UsageEnabled);
			Assert.True(data.PaymentMethod.MinMaxPriceWithVat);
			Assert.Equal((short)3, data.PaymentMethod.PaymentType);
			// IDCurrency was never inserted, and the NULL column maps to BaseAttributes.NULL_VALUE
			// rather than 0.
			Assert.Equal(BaseAttributes.NULL_VALUE, data.PaymentMethod.IDCurrency);

			// another nest has no such external id
			Assert.Equal(MicroCoreErrors.ferrDBRecord, _micro.Orders.PaymentMethod.ReadPaymentMethodData(8601, 87, -1, ref data));
		}

		[Fact]
		public void AddMerchantAttrsToPaymentMethodOnlyWithTheRight()
		{
			// session 9201 of account 9201 (rights holder 9201) may access IS object 9202, not 9212
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (9201, now(), true, 9201); " +
				"INSERT INTO Account (IDAccount, IDRightsHolder) VALUES (9201, 9201); " +
				"INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, ACCESS) VALUES (9202, 9201, 1)");
			// Both payment methods are created the same way. Only 9202 has a RightsToISObject row
			// granting ACCESS to holder 9201, so only that one may receive attributes.
			int granted = PaymentMethod(9202), refused = PaymentMethod(9212);
			PaymentMethodMerchantAttrsAttributes attrs = new PaymentMethodMerchantAttrsAttributes();
			attrs.Name = "shop-id";
			attrs.Value = "92";
			string reason = null;
			// 9201 is passed as the session, from which the module resolves the account and its
			// rights holder.
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.PaymentMethodRequests.AddMerchantAttrsToPaymentMethodReq(granted, attrs, 9201, ref reason));
			Assert.Equal("shop-id|92", _db.Scalar("SELECT concat_ws('|', Name, Value) FROM PaymentMethodMerchantAttrs WHERE IDPaymentMethod = " + granted));

			// Without the right, the call reports ferrDBRecord. count(*) is a PostgreSQL bigint,
			// hence the 0L comparison showing that no attribute row was written.
			Assert.Equal(MicroCoreErrors.ferrDBRecord, _micro.Orders.PaymentMethodRequests.AddMerchantAttrsToPaymentMethodReq(refused, attrs, 9201, ref reason));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM PaymentMethodMerchantAttrs WHERE IDPaymentMethod = " + refused));
		}

		[Fact]
		public void ReadOrderedProductProductBaseID()
		{
			int id = Insert("INSERT INTO OrderedProduct (ID_product_base) VALUES (8701) RETURNING ID_ordered_product");
			int productBaseID = 0;
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.OrderedProduct.ReadOrderedProductProductBaseID(id, ref productBaseID));
			Assert.Equal(8701, productBaseID);
		}

		[Fact]
		public void ReadCmpOfOrderedProdProductBaseID()
		{
			int id = Insert("INSERT INTO ComponentOfOrderedProduct (ID_product_base) VALUES (8801) RETURNING ID_component_of_ordered_product");
			int productBaseID = 0;
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.ComponentOfOrderedProduct.ReadCmpOfOrderedProdProductBaseID(id, ref productBaseID));
			Assert.Equal(8801, productBaseID);
		}

		/// <summary>
		/// Builds ordered-product-base data with VAT 21, the given piece price and storeroom 3. The
		/// store test reads both the price and the storeroom back.
		/// </summary>
		static OrderedProductBaseData OrderedProductBase(double piecePrice)
		{
			OrderedProductBaseData data = new OrderedProductBaseData();
			data.OrderedProductBase = new OrderedProductBaseAttributes();
			data.OrderedProductBase.VATRate = 21;
			data.OrderedProductBase.PiecePrice = piecePrice;
			data.OrderedProductBase.IDStoreroom = 3;
			return data;
		}

		[Fact]
		public void AddCompOfOrderedProdToOrderedProduct()
		{
			CompOfOrderedProductData data = new CompOfOrderedProductData();
			// ProductBaseData is assigned into without being created here, so the test depends on
			// the CompOfOrderedProductData constructor supplying it.
			data.ProductBaseData.ProductBase = new ProductBaseAttributes();
			data.ProductBaseData.ProductBase.CatalogueNumber = "CMP-90";
			data.OrderedProductBaseData = OrderedProductBase(90.5);
			data.ComponentOfOrderedProduct = new ComponentOfOrderedProductAttributes();
			data.ComponentOfOrderedProduct.IDComponentOfProduct = 9002;
			int id = 0;
			// 9001 is the ordered product the component is attached to. The joined query checks
			// that one call stored the product base with its catalogue number, the ordered product
			// base with its price, and a component row linking both to 9001 and 9002.
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.OrderedProduct.AddCompOfOrderedProdToOrderedProductReq(data, 9001, ref id));
			Assert.Equal("9002|9001|CMP-90|90.5", _db.Scalar("SELECT concat_ws('|', c.ID_component_of_product, c.ID_ordered_product, p.CatalogueNumber, b.piece_price) " +
				"FROM ComponentOfOrderedProduct c JOIN ProductBase p ON p.IDProductBase = c.ID_product_base " +
				"JOIN OrderedProductBase b ON b.ID_ordered_product_base = c.ID_ordered_product_base WHERE c.ID_component_of_ordered_product = " + id));
		}

		[Fact]
		public void AddLangAttrsToCmpOfOrderedProduct()
		{
			int id = Insert("INSERT INTO ComponentOfOrderedProduct (ID_product_base) VALUES (9101) RETURNING ID_component_of_ordered_product");
			ProductBaseLangAttrsAttributes texts = new ProductBaseLangAttrsAttributes();
			texts.Name = "Component 91";
			int textsID = 0;
			// The texts are stored under the component's product base 9101 with language 2, and
			// textsID receives their IDRow. The second call uses an id 1000 higher, which is not
			// seeded, so it fails.
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.ComponentOfOrderedProduct.AddLangAttrsToCmpOfOrderedProductReq(id, 2, texts, ref textsID));
			Assert.Equal("Component 91|2", _db.Scalar("SELECT concat_ws('|', Name, IDLanguage) FROM ProductBaseLangAttrs WHERE IDProductBase = 9101 AND IDRow = " + textsID));
			// a component that is not there gets no texts
			Assert.Equal(MicroCoreErrors.ferrDBRecord, _micro.Orders.OrderProducts.ComponentOfOrderedProduct.AddLangAttrsToCmpOfOrderedProductReq(id + 1000, 2, texts, ref textsID));
		}

		[Fact]
		public void StoreOrderedProductBaseData()
		{
			int id = 0;
			// This store method returns the raw int 4 on success rather than a named constant. The
			// new id arrives through the ref argument.
			Assert.Equal(4, _micro.Orders.OrderProducts.OrderedProductBase.StoreOrderedProductBaseData(OrderedProductBase(12.25), ref id));
			// The scalar is compared with the double 12.25, so piece_price must come back as a
			// double and not a decimal.
			Assert.Equal(12.25, _db.Scalar("SELECT piece_price FROM OrderedProductBase WHERE ID_ordered_product_base = " + id));
			Assert.Equal(3, _db.Scalar("SELECT ID_storeroom FROM OrderedProductBase WHERE ID_ordered_product_base = " + id));
		}

		[Fact]
		public void StoreAndDeleteDecidedProductProperty()
		{
			DecidedProductPropertyAttributes property = new DecidedProductPropertyAttributes();
			property.ChosenDateValue = new DateTime(2026, 3, 4, 5, 6, 7);
			property.ChosenFloatValue = 1.5;
			property.ChosenBoolValue = true;
			property.Charge = 20;
			// 8901 is the ordered product base the property belongs to, and 77 ends up in
			// ID_property.
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.DecidedProductProperty.StoreDecidedProductPropertyDat(property, 8901, 77));
			string row = "FROM DecidedProductProperty WHERE ID_ordered_product_base = 8901";
			// concat_ws renders the stored values as text, so the boolean true appears as 't'.
			Assert.Equal("2026-03-04 05:06:07|1.5|t|20|77", _db.Scalar("SELECT concat_ws('|', chosen_date_value, chosen_float_value, chosen_bool_value, charge, ID_property) " + row));

			// The generated row id is read back so the delete can be addressed by it. The
			// following count confirms that the row is gone.
			int id = (int)_db.Scalar("SELECT ID_decided_product_property " + row);
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.DecidedProductProperty.DeleteDecidedProductPropertyDat(id));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) " + row));

			// a number property with no date: its date column NULL
			property = new DecidedProductPropertyAttributes { ChosenFloatValue = 3.5, Charge = 15 };
			Assert.Equal(MicroCoreErrors.ferrOk, _micro.Orders.OrderProducts.DecidedProductProperty.StoreDecidedProductPropertyDat(property, 8902, 78));
			// concat_ws skips NULL arguments, so the unset date column leaves only three parts:
			// "3.5|15|78".
			Assert.Equal("3.5|15|78", _db.Scalar("SELECT concat_ws('|', chosen_date_value, chosen_float_value, charge, ID_property) FROM DecidedProductProperty WHERE ID_ordered_product_base = 8902"));
		}
	}
}
