/*
 * Runs integration tests for the catalogue side of MicroCoreModule: URL reference holders and
 * references, product bases and their texts, products, assemblies and components, prices, price
 * lists and properties. Small helpers seed rows with raw SQL and take keys back through RETURNING,
 * so each test mixes freshly generated ids with fixed literal ids in the 57xx range where no real
 * parent row is needed. Most calls return an int result code that is compared with 4, or with 0
 * for refused requests. The stored rows are then checked by joining columns with concat_ws into
 * one string.
 */
using System;
using System.Collections;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Catalogue;
using Quaretix.ValleTra.MicroCore.Catalogue.Prices;
using Quaretix.ValleTra.MicroCore.Catalogue.Products;
using Quaretix.ValleTra.MicroCore.Catalogue.Products.Components;
using Xunit;

namespace MicroCore.Tests
{
	[Collection("db")]
	public class CatalogueTests
	{
		readonly DatabaseFixture _db;
		readonly MicroCoreModule _micro;

		public CatalogueTests(DatabaseFixture db)
		{
			_db = db;
			_micro = db.Micro;
		}

		/// <summary>
		/// Runs a statement that yields one value, usually the key from RETURNING, and casts it to
		/// int; a statement whose value is null or not an int would make the cast throw.
		/// </summary>
		int Insert(string sql)
		{
			return (int)_db.Scalar(sql);
		}

		long Count(string table, string where)
		{
			// count(*) comes back as a long, hence the cast and the L suffix on the expected
			// counts.
			return (long)_db.Scalar("SELECT count(*) FROM " + table + " WHERE " + where);
		}

		// a product with its own base, URL reference holder and end price list
		int Product(string catalogueNumber, int priceListID = 0)
		{
			int baseID = Insert("INSERT INTO ProductBase (CatalogueNumber) VALUES ('" + catalogueNumber + "') RETURNING IDProductBase");
			int holderID = Insert("INSERT INTO URLReferenceHolder DEFAULT VALUES RETURNING IDURLReferenceHolder");
			// The IS object id is the base id plus 500, which gives each product a different value
			// without seeding an IS object row; priceListID goes in unchanged as the end price
			// list.
			return Insert("INSERT INTO Product (IDISObject, IDURLReferenceHolder, IDProductBase, IDEndPriceList) VALUES (" +
				(baseID + 500) + ", " + holderID + ", " + baseID + ", " + priceListID + ") RETURNING IDProduct");
		}

		object ProductColumn(int productID, string column)
		{
			return _db.Scalar("SELECT " + column + " FROM Product WHERE IDProduct = " + productID);
		}

		// session = account = rights holder; granted: may pass the rights check of function class 0 / right type 0
		int Session(int id, bool granted, int accountPriceListID = 0)
		{
			// One number serves as session, account and rights holder, and accountPriceListID
			// becomes the account's IDPriceList; with granted false no RightsToISObject row is
			// written.
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (" + id + ", now(), true, " + id + "); " +
				"INSERT INTO Account (IDAccount, IDRightsHolder, IDPriceList) VALUES (" + id + ", " + id + ", " + accountPriceListID + ")" +
				(granted ? "; INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, ACCESS) VALUES (0, " + id + ", 1)" : ""));
			return id;
		}

		int PriceList(short type)
		{
			return Insert("INSERT INTO PriceList (Type) VALUES (" + type + ") RETURNING IDPriceList");
		}

		[Fact]
		public void StoreURLReferenceHolder()
		{
			int id = 0;
			// A new holder needs no attributes: the call returns 4 and writes the new key into id,
			// which is then checked to exist.
			Assert.Equal(4, _micro.Catalogue.URLReferenceHolder.StoreURLReferenceHolderData(new URLReferenceHolderData(), ref id));
			Assert.Equal(1L, Count("URLReferenceHolder", "IDURLReferenceHolder = " + id));
		}

		[Fact]
		public void DeleteURLReferenceHolderWithItsReferences()
		{
			int id = Insert("INSERT INTO URLReferenceHolder DEFAULT VALUES RETURNING IDURLReferenceHolder");
			int referenceID = Insert("INSERT INTO URLReference (IDURLReferenceHolder) VALUES (" + id + ") RETURNING IDURLReference");
			// keptID hangs under a holder id 1000 higher, so it is a reference that the delete
			// must leave in place.
			int keptID = Insert("INSERT INTO URLReference (IDURLReferenceHolder) VALUES (" + (id + 1000) + ") RETURNING IDURLReference");
			// Two language rows belong to the reference being removed and one belongs to the kept
			// reference.
			_db.Execute("INSERT INTO URLReferenceLangAttrs (IDLanguage, IDURLReference) VALUES (1, " + referenceID + "), (2, " + referenceID + "), (1, " + keptID + ")");
			Assert.Equal(4, _micro.Catalogue.URLReferenceHolder.DeleteURLReferenceHolderData(id));
			Assert.Equal(0L, Count("URLReferenceHolder", "IDURLReferenceHolder = " + id));
			Assert.Equal(0L, Count("URLReference", "IDURLReferenceHolder = " + id));
			Assert.Equal(0L, Count("URLReferenceLangAttrs", "IDURLReference = " + referenceID));
			Assert.Equal(1L, Count("URLReferenceLangAttrs", "IDURLReference = " + keptID));
		}

		[Fact]
		public void AddURLReferenceToHolder()
		{
			int holderID = Insert("INSERT INTO URLReferenceHolder DEFAULT VALUES RETURNING IDURLReferenceHolder");
			// IDURLReferenceHolder -1 in the object does not reach the row: the holderID argument
			// is what gets stored, as the query below shows.
			URLReference reference = new URLReference { Icon = "pdf.png", ReferenceType = 2, DisplayText = 1, IDURLReferenceHolder = -1 };
			int id = 0;
			Assert.Equal(4, _micro.Catalogue.URLReferenceHolder.AddURLReferToURLReferenceHolder(reference, holderID, ref id));
			Assert.Equal("pdf.png|2|1|" + holderID, _db.Scalar("SELECT concat_ws('|', Icon, ReferenceType, DisplayText, IDURLReferenceHolder) FROM URLReference WHERE IDURLReference = " + id));
		}

		[Fact]
		public void AddLangAttrsToURLReference()
		{
			URLReferenceLangAttrs texts = new URLReferenceLangAttrs { Description = "Manual", URLAddress = "http://x/manual.pdf" };
			int id = 0;
			// Language 3 and reference 5701 are passed as separate arguments, not inside texts,
			// and come last in the checked string.
			Assert.Equal(4, _micro.Catalogue.URLReference.AddLangAttrsToURLReferenceRequest(3, 5701, texts, ref id));
			Assert.Equal("Manual|http://x/manual.pdf|3|5701", _db.Scalar("SELECT concat_ws('|', Description, URLAddress, IDLanguage, IDURLReference) FROM URLReferenceLangAttrs WHERE IDURLReferenceLangAttrs = " + id));
		}

		static ProductBaseData ProductBaseData(string catalogueNumber)
		{
			ProductBaseData data = new ProductBaseData();
			// DeliveryTime and AlwaysSeparatePack are left unset here, so the store test can see
			// what they become.
			data.ProductBase = new ProductBaseAttributes { CatalogueNumber = catalogueNumber, Type = 2, Kind = 3, Guarantee = 36, AllInOnePack = true };
			return data;
		}

		[Fact]
		public void StoreProductBase()
		{
			int id = 0;
			Assert.Equal(4, _micro.Catalogue.Products.ProductBase.StoreProductBaseData(ProductBaseData("PB-1"), ref id));
			// The two unset fields come back as 7 and f; booleans read as text give t or f.
			Assert.Equal("PB-1|2|3|36|7|f|t", _db.Scalar("SELECT concat_ws('|', CatalogueNumber, Type, Kind, Guarantee, DeliveryTime, AlwaysSeparatePack, AllInOnePack) FROM ProductBase WHERE IDProductBase = " + id));
		}

		[Fact]
		public void UpdateProductBase()
		{
			ProductBaseData data = ProductBaseData("PB-2");
			// The update targets the row whose key is placed in the attributes, replacing the
			// catalogue number 'old'.
			data.ProductBase.IDProductBase = Insert("INSERT INTO ProductBase (CatalogueNumber) VALUES ('old') RETURNING IDProductBase");
			// A fractional delivery time shows the value is kept as 2.5 and not rounded.
			data.ProductBase.DeliveryTime = 2.5;
			Assert.Equal(4, _micro.Catalogue.Products.ProductBase.UpdateProductBaseData(data));
			Assert.Equal("PB-2|2.5", _db.Scalar("SELECT concat_ws('|', CatalogueNumber, DeliveryTime) FROM ProductBase WHERE IDProductBase = " + data.ProductBase.IDProductBase));
		}

		[Fact]
		public void DeleteProductBaseWithItsTexts()
		{
			int id = Insert("INSERT INTO ProductBase (CatalogueNumber) VALUES ('PB-3') RETURNING IDProductBase");
			_db.Execute("INSERT INTO ProductBaseLangAttrs (IDLanguage, IDProductBase) VALUES (1, " + id + ")");
			Assert.Equal(4, _micro.Catalogue.Products.ProductBase.DeleteProductBaseData(id));
			Assert.Equal(0L, Count("ProductBase", "IDProductBase = " + id));
			Assert.Equal(0L, Count("ProductBaseLangAttrs", "IDProductBase = " + id));
		}

		[Fact]
		public void AddLangAttrsToProductBase()
		{
			ProductBaseLangAttrsAttributes texts = new ProductBaseLangAttrsAttributes { Name = "Chair", Keywords = "seat", Description = "A chair", EnhancedDescription = "<b>A chair</b>" };
			int id = 0;
			// The new key is compared with IDRow, the key column of ProductBaseLangAttrs.
			Assert.Equal(4, _micro.Catalogue.Products.ProductBase.AddLangAttrsToProductBase(2, 5702, texts, ref id));
			Assert.Equal("Chair|seat|A chair|<b>A chair</b>|2|5702", _db.Scalar("SELECT concat_ws('|', Name, Keywords, Description, EnhancedDescription, IDLanguage, IDProductBase) FROM ProductBaseLangAttrs WHERE IDRow = " + id));
		}

		[Fact]
		public void RemoveLangAttrsFromProductBaseOnlyForThatLanguage()
		{
			_db.Execute("INSERT INTO ProductBaseLangAttrs (IDLanguage, IDProductBase) VALUES (1, 5703), (2, 5703)");
			// Removing language 1 leaves only the language 2 row, so the aggregated list is just
			// "2".
			Assert.Equal(4, _micro.Catalogue.Products.ProductBase.RemoveLangAttrsFromProductBase(1, 5703));
			Assert.Equal("2", _db.Scalar("SELECT string_agg(IDLanguage::text, ',') FROM ProductBaseLangAttrs WHERE IDProductBase = 5703"));
		}

		[Fact]
		public void UpdateProduct()
		{
			int id = Product("P-UPD");
			ProductData data = new ProductData();
			data.Product = new ProductAttributes { IDProduct = id, IDProductBase = 5704, Thumbnail = "t.png", AddedOn = new DateTime(2026, 5, 6), AmountInStore = 12, Sale = true, New = true, IDVATRate = 21, IDEndPriceList = 7, IDBuyingPriceList = 9 };
			Assert.Equal(4, _micro.Catalogue.Products.ProductBasicOps.UpdateProductData(data));
			// Tip was not set and is stored as false; the other values map in order onto the
			// listed columns, with AddedOn written as date and time.
			Assert.Equal("5704|t.png|2026-05-06 00:00:00|12|t|t|f|21|7|9", ProductColumn(id, "concat_ws('|', IDProductBase, Thumbnail, AddedOn, AmountInStore, Sale, New, Tip, IDVATRate, IDEndPriceList, IDBuyingPriceList)"));
			// the IS object and URL reference holder stay
			Assert.NotEqual(DBNull.Value, ProductColumn(id, "IDURLReferenceHolder"));

			// unset date and ids go as NULL
			data.Product = new ProductAttributes { IDProduct = id, IDProductBase = 5704 };
			Assert.Equal(4, _micro.Catalogue.Products.ProductBasicOps.UpdateProductData(data));
			// IDSupplier is set in neither object and is NULL after the second update.
			Assert.Equal(1L, _db.Scalar("SELECT count(*) FROM Product WHERE IDProduct = " + id + " AND AddedOn IS NULL AND IDSupplier IS NULL AND IDVATRate IS NULL"));
		}

		[Fact]
		public void DeleteProductWithAssemblyHolderAndBase()
		{
			int id = Product("P-DEL");
			// The holder and base ids are read before the delete, because the product row holding
			// them goes away.
			int holderID = (int)ProductColumn(id, "IDURLReferenceHolder"), baseID = (int)ProductColumn(id, "IDProductBase");
			int assemblyID = Insert("INSERT INTO ProductAssembly (IDProduct) VALUES (" + id + ") RETURNING IDRow");
			_db.Execute("INSERT INTO ComponentOfProduct (IDProductAssembly) VALUES (" + assemblyID + ")");
			// Deleting one product also removes its assembly, that assembly's components, its URL
			// reference holder and its product base.
			Assert.Equal(4, _micro.Catalogue.Products.ProductBasicOps.DeleteProductData(id));
			Assert.Equal(0L, Count("Product", "IDProduct = " + id));
			Assert.Equal(0L, Count("ProductAssembly", "IDRow = " + assemblyID));
			Assert.Equal(0L, Count("ComponentOfProduct", "IDProductAssembly = " + assemblyID));
			Assert.Equal(0L, Count("URLReferenceHolder", "IDURLReferenceHolder = " + holderID));
			Assert.Equal(0L, Count("ProductBase", "IDProductBase = " + baseID));
		}

		[Fact]
		public void ProductIDReadingAndMissingProduct()
		{
			int id = Product("P-IDS");
			int isObjectID = 0, holderID = 0, baseID = 0;
			Assert.Equal(4, _micro.Catalogue.Products.ProductIDReading.ReadProductISObjectID(id, ref isObjectID));
			// The results of these two reads are not checked, only the ids they write.
			_micro.Catalogue.Products.ProductIDReading.ReadProductURLReferenceHolderID(id, ref holderID);
			_micro.Catalogue.Products.ProductIDReading.ReadProductProductBaseID(id, ref baseID);
			// ProductColumn returns a boxed int, so the comparison is made as objects against the
			// boxed read id.
			Assert.Equal(ProductColumn(id, "IDISObject"), isObjectID);
			Assert.Equal(ProductColumn(id, "IDURLReferenceHolder"), holderID);
			Assert.Equal(ProductColumn(id, "IDProductBase"), baseID);

			int none = -1;
			// An unknown product returns 0 and leaves the ref value at -1.
			Assert.Equal(0, _micro.Catalogue.Products.ProductIDReading.ReadProductISObjectID(-5, ref none));
			Assert.Equal(-1, none);
		}

		[Fact]
		public void ReadProductByCatalogueNumber()
		{
			int id = Product("P-CAT");
			BaseData data = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Catalogue.Products.Product.ReadProductByCatalogueNumber("P-CAT", ref data, "sp_read_ProductByCatalogueNumber"));
			// ColumnMapping is keyed by lower-case column names, so the keys are written that way.
			Assert.Equal(id, data.Data[data.Data.ColumnMapping["idproduct"]]);
			Assert.Equal("P-CAT", data.Data[data.Data.ColumnMapping["cataloguenumber"]]);

			// A missing catalogue number gives the product-specific code PRODUCTNOTFOUND.
			Assert.Equal(RESULT_STATE.PRODUCTNOTFOUND, _micro.Catalogue.Products.Product.ReadProductByCatalogueNumber("P-NONE", ref data, "sp_read_ProductByCatalogueNumber"));
		}

		[Fact]
		public void AddPriceToProductOnlyWithTheRight()
		{
			int productID = Product("P-ADDPRICE");
			PriceAttributes price = new PriceAttributes { Value = 99.9 };
			// Counting every LoggedRequest row first lets the check below measure what the request
			// added.
			long logged = Count("LoggedRequest", "true");
			int id = 0;
			string reason = null;
			// Currency 1, the price, price list 5705, the product and a granted session go in, and
			// the new Price key comes back in id.
			Assert.Equal(4, _micro.Catalogue.Products.Product.AddPriceToProductRequest(1, price, 5705, productID, Session(5711, true), ref id, ref reason));
			Assert.Equal("99.9|1|5705", _db.Scalar("SELECT concat_ws('|', Value, IDCurrency, IDPriceList) FROM Price WHERE IDProduct = " + productID + " AND IDPrice = " + id));
			Assert.Equal(logged + 1, Count("LoggedRequest", "true"));

			int refused = 0;
			// The session without a right gets 0, refused stays 0 and no Price row for list 5706
			// exists.
			Assert.Equal(0, _micro.Catalogue.Products.Product.AddPriceToProductRequest(1, price, 5706, productID, Session(5712, false), ref refused, ref reason));
			Assert.Equal(0, refused);
			Assert.Equal(0L, Count("Price", "IDPriceList = 5706"));
		}

		[Fact]
		public void ReadProductPriceForSession()
		{
			int endList = PriceList(1);
			int productID = Product("P-READPRICE", endList);
			_db.Execute("INSERT INTO Price (Value, IDCurrency, IDPriceList, IDProduct) VALUES (120, 2, " + endList + ", " + productID + ")");
			short type = -1;
			double value = 0;
			string reason = null;
			// With no components chosen, the price is the product's own currency 2 price in its
			// end list, 120, and type gives that list's type 1.
			Assert.Equal(4, _micro.Catalogue.Products.Product.ReadProductPriceRequest(new ArrayList(), 2, productID, Session(5721, true), ref type, ref value, ref reason));
			Assert.Equal(120, value);
			Assert.Equal((short)1, type);

			// with two chosen components: the sum of the three prices
			int assemblyID = Insert("INSERT INTO ProductAssembly (IDProduct) VALUES (" + productID + ") RETURNING IDRow");
			ArrayList chosen = new ArrayList();
			// Each component is its own product, priced in currency 2 in the same end list.
			foreach (int price in new[] { 30, 15 })
			{
				int componentProductID = Product("P-COMP-" + price);
				_db.Execute("INSERT INTO Price (Value, IDCurrency, IDPriceList, IDProduct) VALUES (" + price + ", 2, " + endList + ", " + componentProductID + ")");
				// chosen holds ComponentOfProduct ids, not product ids.
				chosen.Add(Insert("INSERT INTO ComponentOfProduct (IDProductAssembly, IDProduct) VALUES (" + assemblyID + ", " + componentProductID + ") RETURNING IDComponentOfProduct"));
			}
			Assert.Equal(4, _micro.Catalogue.Products.Product.ReadProductPriceRequest(chosen, 2, productID, Session(5723, true), ref type, ref value, ref reason));
			// 120 for the product plus 30 and 15 for the components gives 165.
			Assert.Equal(165, value);

			// value is reset so the check below shows that the refused call wrote nothing into it.
			value = 0;
			Assert.Equal(0, _micro.Catalogue.Products.Product.ReadProductPriceRequest(new ArrayList(), 2, productID, Session(5722, false), ref type, ref value, ref reason));
			Assert.Equal(0, value);
		}

		[Fact]
		public void ReadDefaultPriceListForProduct()
		{
			int productID = Product("P-DEFLIST", 5707);
			int id = 0;
			short type = -1;
			// The product's IDEndPriceList 5707 comes back in id, with its type reported as
			// EnumPriceListType.default_end.
			Assert.Equal(4, _micro.Catalogue.Products.Product.ReadDefaultPriceListForProduct(productID, ref id, ref type));
			Assert.Equal(5707, id);
			Assert.Equal((short)EnumPriceListType.default_end, type);
		}

		[Fact]
		public void ReadAssemblyIDForProduct()
		{
			int assemblyID = Insert("INSERT INTO ProductAssembly (IDProduct) VALUES (5731) RETURNING IDRow");
			int id = 0, none = 0;
			Assert.Equal(4, _micro.Catalogue.Products.ProductAssembly.ReadAssemblyIDForProduct(5731, ref id));
			Assert.Equal(assemblyID, id);
			// A product with no assembly still returns 4 and leaves the id at 0.
			Assert.Equal(4, _micro.Catalogue.Products.ProductAssembly.ReadAssemblyIDForProduct(5732, ref none));
			Assert.Equal(0, none);
		}

		[Fact]
		public void ReadCompOfProductIDsForAssembly()
		{
			int first = Insert("INSERT INTO ComponentOfProduct (IDProductAssembly) VALUES (5733) RETURNING IDComponentOfProduct");
			int second = Insert("INSERT INTO ComponentOfProduct (IDProductAssembly) VALUES (5733) RETURNING IDComponentOfProduct");
			ArrayList ids = new ArrayList();
			Assert.Equal(4, _micro.Catalogue.Products.ProductAssembly.ReadCompOfProductIDsForAssembly(5733, ref ids));
			// The expected list requires the two component ids in the order first, then second.
			Assert.Equal(new ArrayList { first, second }, ids);
		}

		[Fact]
		public void ReadComponentGroupIDsAndDefaultProducts()
		{
			int group = Insert("INSERT INTO ComponentGroup (IDProductAssembly, IDDefaultProduct) VALUES (5734, 5735) RETURNING IDComponentGroup");
			ArrayList groups = new ArrayList();
			Assert.Equal(4, _micro.Catalogue.Products.ProductAssembly.ReadComponentGroupIDsForAssembly(5734, ref groups));
			Assert.Equal(new ArrayList { group }, groups);

			ArrayList products = new ArrayList { 1 };
			// The group's default product is appended to the list passed in, which keeps its 1,
			// giving {1, 5735}.
			Assert.Equal(4, _micro.Catalogue.Products.Components.ComponentGroup.ReadDefaultProductIDsForCompGroup(group, ref products));
			Assert.Equal(new ArrayList { 1, 5735 }, products);
		}

		[Fact]
		public void StoreProductAssembly()
		{
			// IDProduct -1 in the attributes is not what gets stored; the 5736 argument is.
			ProductAssemblyData data = new ProductAssemblyData { ProductAssembly = new ProductAssemblyAttributes { CanChooseFromAllParts = true, IDProduct = -1 } };
			int id = 0;
			Assert.Equal(4, _micro.Catalogue.Products.ProductAssembly.StoreProductAssemblyData(data, 5736, ref id));
			Assert.Equal("5736|t", _db.Scalar("SELECT concat_ws('|', IDProduct, CanChooseFromAllParts) FROM ProductAssembly WHERE IDRow = " + id));
		}

		[Fact]
		public void DeleteProductAssembly()
		{
			int id = Insert("INSERT INTO ProductAssembly (IDProduct) VALUES (5737) RETURNING IDRow");
			Assert.Equal(4, _micro.Catalogue.Products.ProductAssembly.DeleteProductAssembly(id));
			Assert.Equal(0L, Count("ProductAssembly", "IDRow = " + id));
		}

		[Fact]
		public void StoreComponentOfProductWithItsBase()
		{
			CompOfProductData data = new CompOfProductData { ProductBaseData = ProductBaseData("CMP-57") };
			int id = 0;
			// Storing the component also stores a ProductBase from its data and links it; 5738
			// becomes the assembly and 5739 the product, as the join below shows.
			Assert.Equal(4, _micro.Catalogue.Products.Components.ComponentOfProduct.StoreComponentOfProductData(data, 5738, 5739, ref id));
			Assert.Equal("5738|5739|CMP-57", _db.Scalar("SELECT concat_ws('|', c.IDProductAssembly, c.IDProduct, b.CatalogueNumber) FROM ComponentOfProduct c " +
				"JOIN ProductBase b ON b.IDProductBase = c.IDProductBase WHERE c.IDComponentOfProduct = " + id));
		}

		[Fact]
		public void StorePrice()
		{
			int id = 0;
			// IDProduct -1 inside the price is replaced by the argument 5742, and currency 3 and
			// list 5741 come from the arguments too.
			Assert.Equal(4, _micro.Catalogue.Prices.Price.StorePrice(3, new PriceAttributes { Value = 10.5, IDProduct = -1 }, 5741, 5742, ref id));
			Assert.Equal("10.5|3|5741|5742", _db.Scalar("SELECT concat_ws('|', Value, IDCurrency, IDPriceList, IDProduct) FROM Price WHERE IDPrice = " + id));
		}

		[Fact]
		public void ReadPriceTheLatestAndMissing()
		{
			// Two prices share currency 4, list 5743 and product 5744, while the third row differs
			// only in currency.
			_db.Execute("INSERT INTO Price (Value, IDCurrency, IDPriceList, IDProduct) VALUES (1, 4, 5743, 5744), (2, 4, 5743, 5744), (3, 5, 5743, 5744)");
			double value = 0, none = -1;
			// Of the two matching rows, ReadPrice gives 2, the value inserted later, not 1.
			Assert.Equal(4, _micro.Catalogue.Prices.Price.ReadPrice(4, 5743, 5744, ref value));
			Assert.Equal(2, value);
			// There is no price for product 5745: the call still returns 4 and leaves none at -1.
			Assert.Equal(4, _micro.Catalogue.Prices.Price.ReadPrice(4, 5743, 5745, ref none));
			Assert.Equal(-1, none);
		}

		[Fact]
		public void PriceListForAccountAndProduct()
		{
			// The end list has type 1 and the account list type 3, so the returned type shows
			// which list was picked.
			int endList = PriceList(1), accountList = PriceList(3);
			int priced = Product("P-ACCPRICED", endList), unpriced = Product("P-ACCUNPRICED", endList);
			// Account 5746 uses the type 3 list, which holds a price only for the first product.
			_db.Execute("INSERT INTO Account (IDAccount, IDPriceList) VALUES (5746, " + accountList + "); " +
				"INSERT INTO Price (Value, IDCurrency, IDPriceList, IDProduct) VALUES (5, 1, " + accountList + ", " + priced + ")");
			int id = 0;
			short type = 0;
			// The priced product resolves to the account's own list, with its type 3.
			Assert.Equal(4, _micro.Catalogue.Prices.PriceList.ReadPriceListIDForAccountAndProduct(5746, priced, ref id, ref type));
			Assert.Equal(accountList + "|3", id + "|" + type);
			// no price in the account's list: the product's end price list
			Assert.Equal(4, _micro.Catalogue.Prices.PriceList.ReadPriceListIDForAccountAndProduct(5746, unpriced, ref id, ref type));
			Assert.Equal(endList + "|1", id + "|" + type);
		}

		int Property()
		{
			// Every property made here gets the same fixed IS object, language-dependant and
			// property base ids, which the reads below expect back.
			return Insert("INSERT INTO Property (IDISObject, IDLanguageDependant, Unit, IDPropertyBase) VALUES (5751, 5752, 'kg', 5753) RETURNING IDProperty");
		}

		[Fact]
		public void ReadPropertyLangDependantID()
		{
			int id = 0;
			Assert.Equal(4, _micro.Catalogue.Properties.Property.ReadPropertyLangDependantID(Property(), ref id));
			Assert.Equal(5752, id);
		}

		[Fact]
		public void ReadPropertyISObjectID()
		{
			int id = 0;
			Assert.Equal(4, _micro.Catalogue.Properties.Property.ReadPropertyISObjectID(Property(), ref id));
			Assert.Equal(5751, id);
		}

		[Fact]
		public void ReadPropertyPropertyBaseID()
		{
			int id = 0, none = -1;
			Assert.Equal(4, _micro.Catalogue.Properties.Property.ReadPropertyPropertyBaseID(Property(), ref id));
			Assert.Equal(5753, id);
			// An unknown property id still returns 4 but leaves none at -1.
			Assert.Equal(4, _micro.Catalogue.Properties.Property.ReadPropertyPropertyBaseID(-5, ref none));
			Assert.Equal(-1, none);
		}
	}
}
