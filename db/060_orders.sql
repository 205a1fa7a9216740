-- Orders: orders and their payments, delivery and payment methods, ordered products.

-- Columns in the order of sp_create_Order's parameters: OrderModule.GetOrderISObjectID reads ID_IS_object at position 28.
-- subject_info is protected personal data (bytea, see 020_core.sql).
CREATE TABLE Orders (
	ID_order serial PRIMARY KEY,
	document_number text,
	subject_info bytea,
	created_on timestamp,
	accepted_on timestamp,
	executed_on timestamp,
	cancel_possible_till timestamp,
	expires_on timestamp,
	order_state smallint,
	cancel_requested boolean,
	cancel_due_to_merge_requested boolean,
	sequential_execution_requested boolean,
	execute_sequentially boolean,
	accounted boolean,
	exchange_rate_used_for_conversion float8,
	comment text,
	customer_price float8,
	customer_price_with_VAT float8,
	customer_price_and_postage_packing float8,
	customer_price_and_postage_packing_with_VAT float8,
	customer_price_and_payment float8,
	customer_price_and_payment_with_VAT float8,
	merchant_price float8,
	merchant_price_with_VAT float8,
	merchant_price_and_postage_packing float8,
	merchant_price_and_postage_packing_with_VAT float8,
	merchant_price_and_payment float8,
	merchant_price_and_payment_with_VAT float8,
	ID_IS_object int,
	ID_currency int,
	ID_root_currency int,
	ID_account int,
	ID_account_partner int,
	ID_merged_order int,
	ID_personal_data_holder int
);

CREATE FUNCTION sp_read_Order(ID_order int) RETURNS SETOF Orders AS $$
	SELECT * FROM Orders o WHERE o.ID_order = $1;
$$ LANGUAGE sql;

-- the order of a personal-data holder placed by an account of the account group
CREATE FUNCTION sp_read_OrderByPersonalDataHolder(intIDPersonalDataHolder int, intGroup int, bitEncryptData boolean,
	strKeyName text DEFAULT NULL) RETURNS TABLE (ID_order int, document_number text, subject_info text, ID_account int) AS $$
	SELECT o.ID_order, o.document_number, CASE WHEN $3 THEN decrypt_by_key(o.subject_info) ELSE convert_from(o.subject_info, 'UTF8') END,
		o.ID_account
	FROM Orders o JOIN Account_in_account_group g ON g.IDAccount = o.ID_account
	WHERE o.ID_personal_data_holder = $1 AND g.IDAccountGroup = $2
	ORDER BY o.ID_order;
$$ LANGUAGE sql;

-- Payments of orders, found by variable symbol / transaction id (a NULL argument is not a condition)
CREATE TABLE OrderPayment (
	ID_order_payment serial PRIMARY KEY,
	ID_order int,
	ID_payment int,
	var_symbol text,
	transaction_id text
);

CREATE FUNCTION sp_read_OrderPaymentByVarSymbol(strVarSymbol text DEFAULT NULL, intIDPayment int DEFAULT NULL) RETURNS SETOF OrderPayment AS $$
	SELECT * FROM OrderPayment p WHERE ($1 IS NULL OR p.var_symbol = $1) AND ($2 IS NULL OR p.ID_payment = $2)
	ORDER BY p.ID_order_payment;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_OrderPaymentByTransactionId(strTransactionId text DEFAULT NULL, strVarSymbol text DEFAULT NULL,
	intIDPayment int DEFAULT NULL) RETURNS SETOF OrderPayment AS $$
	SELECT * FROM OrderPayment p WHERE ($1 IS NULL OR p.transaction_id = $1) AND ($2 IS NULL OR p.var_symbol = $2)
		AND ($3 IS NULL OR p.ID_payment = $3)
	ORDER BY p.ID_order_payment;
$$ LANGUAGE sql;

CREATE TABLE DeliveryMethod (
	IDDeliveryMethod serial PRIMARY KEY,
	IDISObject int
);

CREATE FUNCTION sp_read_DeliveryMethod(ID_delivery_method int) RETURNS SETOF DeliveryMethod AS $$
	SELECT * FROM DeliveryMethod WHERE IDDeliveryMethod = $1;
$$ LANGUAGE sql;

-- Columns named as the fields of PaymentMethodAttributes (ReadPaymentMethodData fills the fields by name)
CREATE TABLE PaymentMethod (
	IDPaymentMethod serial PRIMARY KEY,
	IDISObject int,
	UsageEnabled boolean,
	PaymentPrice float8,
	PaymentPriceWithVat float8,
	PaymentDiscount float8,
	IDLanguageDependant int,
	IDCurrency int,
	IDVATRate int,
	AccountType smallint,
	IDParentPayment int,
	MinPrice float8,
	MaxPrice float8,
	PaymentType smallint,
	Ordering int,
	MinMaxPriceWithVat boolean,
	QueryForPaymentState boolean
);

CREATE FUNCTION sp_read_PaymentMethod(ID_payment_method int) RETURNS SETOF PaymentMethod AS $$
	SELECT * FROM PaymentMethod WHERE IDPaymentMethod = $1;
$$ LANGUAGE sql;

-- The payment method given by its id, or by the external id of its IS object in a nest
CREATE FUNCTION sp_read_PaymentMethodByExternalID(external_ID int, ID_nest int, ID_payment_method int) RETURNS SETOF PaymentMethod AS $$
	SELECT pm.* FROM PaymentMethod pm LEFT JOIN IS_object o ON o.IDISObject = pm.IDISObject
	WHERE pm.IDPaymentMethod = $3 OR (o.ExternalID = $1::text AND o.IDNest IS NOT DISTINCT FROM $2);
$$ LANGUAGE sql;

CREATE TABLE PaymentMethodMerchantAttrs (
	IDRow serial PRIMARY KEY,
	IDPaymentMethod int,
	Name text,
	Value text
);

CREATE FUNCTION sp_create_PaymentMethodMerchantAttrs(ID_payment_method int, name text DEFAULT NULL, value text DEFAULT NULL) RETURNS void AS $$
	INSERT INTO PaymentMethodMerchantAttrs (IDPaymentMethod, Name, Value) VALUES ($1, $2, $3);
$$ LANGUAGE sql;

CREATE TABLE OrderedProduct (
	ID_ordered_product serial PRIMARY KEY,
	ID_product_base int
);

CREATE FUNCTION sp_read_OrderedProduct(ID_ordered_product int) RETURNS SETOF OrderedProduct AS $$
	SELECT * FROM OrderedProduct o WHERE o.ID_ordered_product = $1;
$$ LANGUAGE sql;

CREATE TABLE OrderedProductBase (
	ID_ordered_product_base serial PRIMARY KEY,
	VAT_rate float8,
	catalogue_price float8,
	catalogue_price_with_VAT float8,
	pieces float8,
	piece_price float8,
	piece_price_with_VAT float8,
	all_pieces_price float8,
	all_pieces_price_with_VAT float8,
	ID_VAT_rate int,
	ID_storeroom int
);

CREATE FUNCTION sp_create_OrderedProductBase(VAT_rate float8, catalogue_price float8, catalogue_price_with_VAT float8,
	pieces float8, piece_price float8, piece_price_with_VAT float8, all_pieces_price float8, all_pieces_price_with_VAT float8,
	ID_VAT_rate int, ID_storeroom int) RETURNS int AS $$
	INSERT INTO OrderedProductBase (VAT_rate, catalogue_price, catalogue_price_with_VAT, pieces, piece_price, piece_price_with_VAT,
		all_pieces_price, all_pieces_price_with_VAT, ID_VAT_rate, ID_storeroom)
	VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10)
	RETURNING ID_ordered_product_base;
$$ LANGUAGE sql;

CREATE TABLE ComponentOfOrderedProduct (
	ID_component_of_ordered_product serial PRIMARY KEY,
	ID_product_base int,
	ID_component_of_product int,
	ID_ordered_product_base int,
	ID_ordered_product int
);

CREATE FUNCTION sp_create_ComponentOfOrderedProduct(ID_product_base int, ID_component_of_product int,
	ID_ordered_product_base int, ID_ordered_product int) RETURNS int AS $$
	INSERT INTO ComponentOfOrderedProduct (ID_product_base, ID_component_of_product, ID_ordered_product_base, ID_ordered_product)
	VALUES ($1, $2, $3, $4)
	RETURNING ID_component_of_ordered_product;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ComponentOfOrderedProduct(ID_component_of_ordered_product int) RETURNS SETOF ComponentOfOrderedProduct AS $$
	SELECT * FROM ComponentOfOrderedProduct c WHERE c.ID_component_of_ordered_product = $1;
$$ LANGUAGE sql;

CREATE TABLE DecidedProductProperty (
	ID_decided_product_property serial PRIMARY KEY,
	chosen_date_value timestamp,
	chosen_float_value float8,
	chosen_bool_value boolean,
	charge float8,
	ID_ordered_product_base int,
	ID_property int
);

CREATE FUNCTION sp_create_DecidedProductProperty(chosen_date_value timestamp, chosen_float_value float8, chosen_bool_value boolean,
	charge float8, ID_ordered_product_base int, ID_property int) RETURNS void AS $$
	INSERT INTO DecidedProductProperty (chosen_date_value, chosen_float_value, chosen_bool_value, charge, ID_ordered_product_base, ID_property)
	VALUES ($1, $2, $3, $4, $5, $6);
$$ LANGUAGE sql;

CREATE FUNCTION sp_delete_DecidedProductProperty(ID_decided_product_property int) RETURNS void AS $$
	DELETE FROM DecidedProductProperty d WHERE d.ID_decided_product_property = $1;
$$ LANGUAGE sql;
