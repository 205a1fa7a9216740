-- Catalogue: URL references, product bases, products, assemblies and components, prices, properties.
-- Columns are named after the attribute fields, arguments after the procedure parameters.

CREATE TABLE URLReferenceHolder (
	IDURLReferenceHolder serial PRIMARY KEY
);

CREATE FUNCTION sp_create_URLReferenceHolder() RETURNS int AS $$
	INSERT INTO URLReferenceHolder DEFAULT VALUES RETURNING IDURLReferenceHolder;
$$ LANGUAGE sql;

CREATE TABLE URLReference (
	IDURLReference serial PRIMARY KEY,
	Icon text,
	ReferenceType smallint,
	DisplayText smallint,
	IDURLReferenceHolder int
);

CREATE FUNCTION sp_create_URLReference(icon text, reference_type smallint, display_text smallint, ID_URL_reference_holder int) RETURNS int AS $$
	INSERT INTO URLReference (Icon, ReferenceType, DisplayText, IDURLReferenceHolder) VALUES ($1, $2, $3, $4) RETURNING IDURLReference;
$$ LANGUAGE sql;

CREATE TABLE URLReferenceLangAttrs (
	IDURLReferenceLangAttrs serial PRIMARY KEY,
	Description text,
	URLAddress text,
	IDLanguage int,
	IDURLReference int
);

-- the holder goes with the references it holds and their texts
CREATE FUNCTION sp_delete_URLReferenceHolder(ID_URL_reference_holder int) RETURNS void AS $$
	DELETE FROM URLReferenceLangAttrs WHERE IDURLReference IN (SELECT IDURLReference FROM URLReference WHERE IDURLReferenceHolder = $1);
	DELETE FROM URLReference WHERE IDURLReferenceHolder = $1;
	DELETE FROM URLReferenceHolder WHERE IDURLReferenceHolder = $1;
$$ LANGUAGE sql;

CREATE FUNCTION sp_create_URLReferenceLangAttrs(description text, URL_address text, ID_language int, ID_URL_reference int) RETURNS int AS $$
	INSERT INTO URLReferenceLangAttrs (Description, URLAddress, IDLanguage, IDURLReference) VALUES ($1, $2, $3, $4)
	RETURNING IDURLReferenceLangAttrs;
$$ LANGUAGE sql;

CREATE TABLE ProductBase (
	IDProductBase serial PRIMARY KEY,
	CatalogueNumber text,
	Type smallint,
	Kind smallint,
	Guarantee float8,
	DeliveryTime float8,
	PiecesInPackage float8,
	AlwaysSeparatePack boolean,
	AllInOnePack boolean
);

CREATE FUNCTION sp_create_ProductBase(catalogue_number text, type smallint, kind smallint, guarantee float8, delivery_time float8,
	pieces_in_package float8, always_separate_pack boolean, all_in_one_pack boolean) RETURNS int AS $$
	INSERT INTO ProductBase (CatalogueNumber, Type, Kind, Guarantee, DeliveryTime, PiecesInPackage, AlwaysSeparatePack, AllInOnePack)
	VALUES ($1, $2, $3, $4, $5, $6, $7, $8) RETURNING IDProductBase;
$$ LANGUAGE sql;

CREATE FUNCTION sp_update_ProductBase(catalogue_number text, type smallint, kind smallint, guarantee float8, delivery_time float8,
	pieces_in_package float8, always_separate_pack boolean, all_in_one_pack boolean, ID_product_base int) RETURNS void AS $$
	UPDATE ProductBase SET CatalogueNumber = $1, Type = $2, Kind = $3, Guarantee = $4, DeliveryTime = $5, PiecesInPackage = $6,
		AlwaysSeparatePack = $7, AllInOnePack = $8
	WHERE IDProductBase = $9;
$$ LANGUAGE sql;

CREATE TABLE ProductBaseLangAttrs (
	IDRow serial PRIMARY KEY,
	Name text,
	Keywords text,
	Description text,
	EnhancedDescription text,
	IDLanguage int,
	IDProductBase int
);

-- the product base goes with its language texts
CREATE FUNCTION sp_delete_ProductBase(ID_product_base int) RETURNS void AS $$
	DELETE FROM ProductBaseLangAttrs WHERE IDProductBase = $1;
	DELETE FROM ProductBase WHERE IDProductBase = $1;
$$ LANGUAGE sql;

CREATE FUNCTION sp_create_ProductBaseLangAttrs(name text, keywords text, description text, enhanced_description text,
	ID_language int, ID_product_base int) RETURNS int AS $$
	INSERT INTO ProductBaseLangAttrs (Name, Keywords, Description, EnhancedDescription, IDLanguage, IDProductBase)
	VALUES ($1, $2, $3, $4, $5, $6) RETURNING IDRow;
$$ LANGUAGE sql;

CREATE FUNCTION sp_delete_ProductBaseLangAttrs(ID_language int, ID_product_base int) RETURNS void AS $$
	DELETE FROM ProductBaseLangAttrs WHERE IDLanguage = $1 AND IDProductBase = $2;
$$ LANGUAGE sql;

CREATE TABLE Product (
	IDProduct serial PRIMARY KEY,
	IDISObject int,
	IDURLReferenceHolder int,
	IDProductBase int,
	Thumbnail text,
	Picture text,
	AddedOn timestamp,
	AmountInStore float8,
	InclusionInAutoOffers boolean,
	DailySaleSimulationAmount float8,
	OnlySellWholePackages boolean,
	Action boolean,
	Hidden boolean,
	New boolean,
	NotInStore boolean,
	Preparing boolean,
	PriceHidden boolean,
	Sale boolean,
	SaleForbidden boolean,
	Tip boolean,
	Sign1 boolean,
	Sign2 boolean,
	Sign3 boolean,
	IDStoreroom int,
	IDSupplier int,
	IDManufacturer int,
	IDVATRate int,
	IDEndPriceList int,
	IDRecommendedPriceList int,
	IDBuyingPriceList int,
	IDCurrency int
);

CREATE FUNCTION sp_read_Product(ID_product int) RETURNS SETOF Product AS $$
	SELECT * FROM Product WHERE IDProduct = $1;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ProductByCatalogueNumber(cataloguenumber text)
	RETURNS TABLE (IDProduct int, CatalogueNumber text, IDProductBase int, IDISObject int) AS $$
	SELECT p.IDProduct, b.CatalogueNumber, b.IDProductBase, p.IDISObject
	FROM Product p JOIN ProductBase b ON b.IDProductBase = p.IDProductBase WHERE b.CatalogueNumber = $1;
$$ LANGUAGE sql;

CREATE FUNCTION sp_update_Product(thumbnail text, picture text, added_on timestamp, amount_in_store float8, inclusion_in_auto_offers boolean,
	daily_sale_simulation_amount float8, only_sell_whole_packages boolean, action boolean, hidden boolean, newbie boolean,
	not_in_store boolean, preparing boolean, price_hidden boolean, sale boolean, sale_forbidden boolean, tip boolean,
	sign_1 boolean, sign_2 boolean, sign_3 boolean, ID_product_base int, ID_product int, ID_storeroom int, ID_supplier int,
	ID_manufacturer int, ID_VAT_rate int, ID_price_list int, ID_price_list1 int, ID_price_list2 int, ID_currency int) RETURNS void AS $$
	UPDATE Product SET Thumbnail = $1, Picture = $2, AddedOn = $3, AmountInStore = $4, InclusionInAutoOffers = $5,
		DailySaleSimulationAmount = $6, OnlySellWholePackages = $7, Action = $8, Hidden = $9, New = $10, NotInStore = $11,
		Preparing = $12, PriceHidden = $13, Sale = $14, SaleForbidden = $15, Tip = $16, Sign1 = $17, Sign2 = $18, Sign3 = $19,
		IDProductBase = $20, IDStoreroom = $22, IDSupplier = $23, IDManufacturer = $24, IDVATRate = $25, IDEndPriceList = $26,
		IDRecommendedPriceList = $27, IDBuyingPriceList = $28, IDCurrency = $29
	WHERE IDProduct = $21;
$$ LANGUAGE sql;

CREATE FUNCTION sp_delete_Product(ID_product int) RETURNS void AS $$
	DELETE FROM Product WHERE IDProduct = $1;
$$ LANGUAGE sql;

CREATE TABLE ProductAssembly (
	IDRow serial PRIMARY KEY,
	IDProduct int,
	CanChooseFromAllParts boolean
);

CREATE FUNCTION sp_create_ProductAssembly(can_choose_from_all_parts boolean, ID_product int) RETURNS int AS $$
	INSERT INTO ProductAssembly (CanChooseFromAllParts, IDProduct) VALUES ($1, $2) RETURNING IDRow;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ProductAssembly(ID_product int) RETURNS SETOF int AS $$
	SELECT IDRow FROM ProductAssembly WHERE IDProduct = $1;
$$ LANGUAGE sql;

CREATE TABLE ComponentOfProduct (
	IDComponentOfProduct serial PRIMARY KEY,
	IDProductAssembly int,
	IDProduct int,
	IDProductBase int
);

CREATE FUNCTION sp_create_ComponentOfProduct(ID_product_assembly int, ID_product int, ID_product_base int) RETURNS int AS $$
	INSERT INTO ComponentOfProduct (IDProductAssembly, IDProduct, IDProductBase) VALUES ($1, $2, $3) RETURNING IDComponentOfProduct;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ComponentOfProduct(ID_product_assembly int) RETURNS SETOF int AS $$
	SELECT IDComponentOfProduct FROM ComponentOfProduct WHERE IDProductAssembly = $1 ORDER BY 1;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_ComponentOfProductProductID(ID_component_of_product int) RETURNS int AS $$
	SELECT IDProduct FROM ComponentOfProduct WHERE IDComponentOfProduct = $1;
$$ LANGUAGE sql;

-- the assembly goes with its components
CREATE FUNCTION sp_delete_ProductAssembly(ID_product_assembly int) RETURNS void AS $$
	DELETE FROM ComponentOfProduct WHERE IDProductAssembly = $1;
	DELETE FROM ProductAssembly WHERE IDRow = $1;
$$ LANGUAGE sql;

CREATE TABLE ComponentGroup (
	IDComponentGroup serial PRIMARY KEY,
	IDProductAssembly int,
	IDDefaultProduct int
);

CREATE FUNCTION sp_read_ComponentGroupForProduct(ID_product_assembly int) RETURNS SETOF int AS $$
	SELECT IDComponentGroup FROM ComponentGroup WHERE IDProductAssembly = $1 ORDER BY 1;
$$ LANGUAGE sql;

CREATE FUNCTION sp_read_DefaultProductsForComponentGroup(ID_component_group int) RETURNS SETOF int AS $$
	SELECT IDDefaultProduct FROM ComponentGroup WHERE IDComponentGroup = $1 AND IDDefaultProduct IS NOT NULL;
$$ LANGUAGE sql;

CREATE TABLE PriceList (
	IDPriceList serial PRIMARY KEY,
	Type smallint,
	IDSupplier int
);

CREATE TABLE Price (
	IDPrice serial PRIMARY KEY,
	Value float8,
	IDCurrency int,
	IDProduct int,
	IDPriceList int
);

CREATE FUNCTION sp_create_Price(value float8, ID_currency int, ID_price_list int, ID_product int) RETURNS int AS $$
	INSERT INTO Price (Value, IDCurrency, IDPriceList, IDProduct) VALUES ($1, $2, $3, $4) RETURNING IDPrice;
$$ LANGUAGE sql;

-- the latest price stored for the currency, product and price list
CREATE FUNCTION sp_read_Price(ID_currency int, ID_product int, ID_price_list int) RETURNS SETOF float8 AS $$
	SELECT Value FROM Price WHERE IDCurrency = $1 AND IDProduct = $2 AND IDPriceList = $3 ORDER BY IDPrice DESC;
$$ LANGUAGE sql;

-- The account's own price list (Account.IDPriceList) when it prices the product,
-- else the product's end price list.
CREATE FUNCTION sp_read_PriceListForAccountAndProduct(ID_account int, ID_product int) RETURNS TABLE (IDPriceList int, Type smallint) AS $$
	SELECT l.IDPriceList, l.Type FROM PriceList l
	WHERE l.IDPriceList = coalesce((SELECT a.IDPriceList FROM Account a JOIN Price c ON c.IDPriceList = a.IDPriceList AND c.IDProduct = $2
		WHERE a.IDAccount = $1 LIMIT 1), (SELECT p.IDEndPriceList FROM Product p WHERE p.IDProduct = $2));
$$ LANGUAGE sql;

-- read by position: 1 IS object, 2 language dependant, 5 property base
CREATE TABLE Property (
	IDProperty serial PRIMARY KEY,
	IDISObject int,
	IDLanguageDependant int,
	Unit text,
	MustChoose boolean,
	IDPropertyBase int
);

CREATE FUNCTION sp_read_Property(ID_property int) RETURNS SETOF Property AS $$
	SELECT * FROM Property WHERE IDProperty = $1;
$$ LANGUAGE sql;
