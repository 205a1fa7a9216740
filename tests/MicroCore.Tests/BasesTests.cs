/*
 * Runs the MicroCoreModule from the shared DatabaseFixture against a real database and checks both
 * the result codes it returns and the rows it leaves. Each test seeds its own rows with raw SQL
 * through the fixture and then calls one area of the module: logged requests, object changes,
 * object types, nests, id lists, global settings, language-dependant texts, the account cache or
 * the layout lookups. Reads hand their row back through a ref BaseData whose columns are looked up
 * by lower-cased name. The seeded ids and names differ from test to test because all classes in
 * the "db" collection share one database.
 */
using System;
using System.Collections;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.MicroCore.Users.Accounts;
using Xunit;

namespace MicroCore.Tests
{
	/// <summary>
	/// Being in the "db" collection makes xUnit give every class in it the same DatabaseFixture
	/// instance and run those classes one after another, not in parallel.
	/// </summary>
	[Collection("db")]
	public class BasesTests
	{
		/// <summary>
		/// Used for raw SQL seeding and checks, while _micro is the module under test, taken from
		/// the same fixture.
		/// </summary>
		readonly DatabaseFixture _db;
		readonly MicroCoreModule _micro;

		public BasesTests(DatabaseFixture db)
		{
			_db = db;
			_micro = db.Micro;
		}

		/// <summary>
		/// Finds a column of a read row by name: ColumnMapping is keyed by lower-case names, so
		/// "Description" is looked up as "description", and the index it gives selects the value in
		/// Data.
		/// </summary>
		static object Column(BaseData data, string name)
		{
			return data.Data[data.Data.ColumnMapping[name.ToLower()]];
		}

		[Fact]
		public void StoreLoggedRequestStoresTheRow()
		{
			// Params is set to a value used only here, so the query below can find this row.
			LoggedRequest request = new LoggedRequest { RequestType = 7, LoggedOn = new DateTime(2026, 3, 4, 5, 6, 7), Params = "bases-log", IDAccount = 41 };
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.LoggedRequest.StoreLoggedRequestData(request));
			// The query joins type, timestamp text and account id with '|' into one string, which
			// is compared in a single assertion.
			Assert.Equal("7|2026-03-04 05:06:07|41", _db.Scalar("SELECT RequestType || '|' || LoggedOn || '|' || IDAccount FROM LoggedRequest WHERE Params = 'bases-log'"));
			// an empty request (the log-entry helpers fill nothing) is stored too
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.LoggedRequest.StoreLoggedRequestData(new LoggedRequest()));
		}

		[Fact]
		public void SaveObjectChangesStoresTheChange()
		{
			// The arguments land in ObjectChanges as checked below: 901 becomes IDObject, 3
			// ISObjectType, 2 SaveState and 902 IDISObject.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.SaveObjectChanges(901, 3, 2, 902, "ext-901", "a;b", null, "Product"));
			// concat_ws skips NULL columns, so the null argument leaves no empty field: seven
			// columns give six values.
			Assert.Equal("3|902|2|a;b|ext-901|Product", _db.Scalar("SELECT concat_ws('|', ISObjectType, IDISObject, SaveState, Props, PropStates, ExternalID, ConfigName) FROM ObjectChanges WHERE IDObject = 901"));
		}

		[Fact]
		public void ReadISObjectTypeByName()
		{
			_db.Execute("INSERT INTO ISObjectType (ConfigName, Description, EXECUTEEnabled) VALUES ('BasesType', 'bases type', true)");
			BaseData read = null;
			// The last argument is the name of the stored procedure the read is told to use, and a
			// found row comes back in read.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObjectType.ReadISObjectTypeByname("BasesType", ref read, "sp_read_ISObjectTypeByName"));
			Assert.Equal("bases type", Column(read, "Description"));
			// EXECUTEEnabled comes back as a boolean, so it is compared with true and not with a
			// number.
			Assert.Equal(true, Column(read, "EXECUTEEnabled"));
			// An unknown name gives DBITEMNOTEXISTS instead of throwing, and the same read
			// variable is reused.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.Bases.ISObjectType.ReadISObjectTypeByname("NoSuchType", ref read, "sp_read_ISObjectTypeByName"));
		}

		[Fact]
		public void UpdateISObjectTypeRequestNeedsTheSessionsRight()
		{
			// session 9101 of account 9102 (rights holder 9103) holds ACCESS to object 0; session 9111 has no right
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (9101, now(), true, 9102), (9111, now(), true, 9112);" +
				"INSERT INTO Account (IDAccount, IDRightsHolder) VALUES (9102, 9103), (9112, 9113);" +
				"INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, ACCESS) VALUES (0, 9103, 1)");
			// RETURNING hands back the generated key, so the test works with whatever id the table
			// assigns.
			int id = (int)_db.Scalar("INSERT INTO ISObjectType (ConfigName, Description) VALUES ('UpdType', 'before') RETURNING IDISObjectType");
			ISObjectTypeData data = new ISObjectTypeData();
			// DELETEEnabled is set to false so the update can be seen changing a second column
			// besides Description.
			data.ISObjectType = new ISObjectTypeAttributes { Description = "after", ConfigName = "UpdType", DELETEEnabled = false };
			// Both strings are outputs of the request: accept gets the success text and refusal
			// gets the refusal code name.
			string accept = null, refusal = null;

			// Session 9111 belongs to account 9112, whose rights holder 9113 has no
			// RightsToISObject row, so the request returns NOTRIGHTS and the row keeps "before".
			Assert.Equal((int)RESULT_STATE.NOTRIGHTS, _micro.Bases.ISObjectType.UpdateISObjectTypeRequest(data, id, 9111, ref accept, ref refusal));
			Assert.Equal("NOTRIGHTS", refusal);
			Assert.Equal("before", _db.Scalar("SELECT Description FROM ISObjectType WHERE IDISObjectType = " + id));

			// refusal is reset so that the null check below applies to the granted call alone.
			refusal = null;
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Bases.ISObjectType.UpdateISObjectTypeRequest(data, id, 9101, ref accept, ref refusal));
			Assert.Equal("ISObjectType " + id + " updated", accept);
			Assert.Null(refusal);
			Assert.Equal("after|false", _db.Scalar("SELECT Description || '|' || DELETEEnabled FROM ISObjectType WHERE IDISObjectType = " + id));
			// The two calls together leave two LoggedRequest rows whose Params start with this
			// object's prefix.
			Assert.Equal(2L, _db.Scalar("SELECT count(*) FROM LoggedRequest WHERE Params LIKE 'UpdateISObjectType " + id + ":%'"));
		}

		[Fact]
		public void ReadNestDataByIdentify()
		{
			_db.Execute("INSERT INTO Nest (TextID, UseBuyingPriceListInPriceCalculations) VALUES ('bases-nest', 1)");
			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.Nest.ReadNestDataByIdentify("bases-nest", ref read, "sp_read_NestByTextID"));
			// The column comes back as a short, so the expected value is cast to short; an int 1
			// would not be equal to it.
			Assert.Equal((short)1, Column(read, "UseBuyingPriceListInPriceCalculations"));
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.Bases.Nest.ReadNestDataByIdentify("no-nest", ref read, "sp_read_NestByTextID"));
		}

		[Fact]
		public void ListCountReadAndAdd()
		{
			ArrayList ids = new ArrayList { 5, 6 };
			int count = 0, id = -1;
			// ListCountItems counts the boxed ints in the list, 2 here, and writes the count
			// through the ref.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Bases.List.ListCountItems(ids, ref count));
			Assert.Equal(2, count);

			// reading takes the items off one after the other, then gives 0
			_micro.Bases.List.ListRead(ids, ref id);
			Assert.Equal(5, id);
			_micro.Bases.List.ListRead(ids, ref id);
			Assert.Equal(6, id);
			// Only the call on the emptied list has its result checked: it still returns FINISHED
			// and sets id to 0.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Bases.List.ListRead(ids, ref id));
			Assert.Equal(0, id);

			// adding appends the ids not yet held, so adding a list to itself changes nothing
			ArrayList target = new ArrayList { 1, 2 };
			// Of {2, 3}, only 3 is missing from {1, 2}, so target becomes {1, 2, 3} with the order
			// kept.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Bases.List.ListAddList(new ArrayList { 2, 3 }, ref target));
			Assert.Equal(new ArrayList { 1, 2, 3 }, target);
			_micro.Bases.List.ListAddList(target, ref target);
			Assert.Equal(3, target.Count);
		}

		[Fact]
		public void GlobalSettingsReadByKeySectionAndSubSection()
		{
			// Settings form a chain: section 9201 'Catalogue', its subsection 9202 'PriceList',
			// and key/value rows under that subsection.
			_db.Execute("INSERT INTO GlobalSettSection (IDGlobalSettSection, SectionCode) VALUES (9201, 'Catalogue');" +
				"INSERT INTO GlobalSettSubSection (IDGlobalSettSubSection, IDGlobalSettSection, SubSectionCode, Description) VALUES (9202, 9201, 'PriceList', 'price lists');" +
				"INSERT INTO GlobalSettValue (IDGlobalSettSubSection, KeyName, Value) VALUES (9202, 'AccountGroupTypeForPriceListSupply', '3'), (9202, 'GlobalDefaultPriceList', '77')");
			BaseData read = null;
			// A setting is addressed by section code, subsection code and key name, and its value
			// is stored as text, so it reads back as the string "77".
			Assert.Equal(RESULT_STATE.FINISHED, _micro.GlobalSettings.ReadSettingByKey("Catalogue", "PriceList", "GlobalDefaultPriceList", ref read, "sp_read_SettingByKey"));
			Assert.Equal("77", Column(read, "Value"));
			// An unknown key under an existing subsection gives DBITEMNOTEXISTS.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.GlobalSettings.ReadSettingByKey("Catalogue", "PriceList", "NoKey", ref read, "sp_read_SettingByKey"));
			Assert.Equal(RESULT_STATE.FINISHED, _micro.GlobalSettings.ReadSectionByName("Catalogue", ref read, "sp_read_SectionByName"));
			Assert.Equal(9201, Column(read, "IDGlobalSettSection"));
			Assert.Equal(RESULT_STATE.FINISHED, _micro.GlobalSettings.ReadSubSectionByName("Catalogue", "PriceList", ref read, "sp_read_SubSectionByName"));
			Assert.Equal("price lists", Column(read, "Description"));

			short groupType = 0;
			int priceList = 0;
			// These two helpers take no names. They return the two keys seeded above converted to
			// numbers: '3' becomes short 3 and '77' becomes int 77.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.GlobalSettings.ReadAccountGroupTypeForPriceListSupply(ref groupType));
			Assert.Equal((short)3, groupType);
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.GlobalSettings.ReadGlobalDefaultPriceList(ref priceList));
			Assert.Equal(77, priceList);
		}

		[Fact]
		public void LangDependantCreateAddTextsReadAndDelete()
		{
			int id = 0;
			// Storing an empty LangDependantData still creates a LanguageDependant row, and its
			// new key comes back in id.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.LangDependant.StoreLanguageDependantData(new LangDependantData(), ref id));
			Assert.Equal(1L, _db.Scalar("SELECT count(*) FROM LanguageDependant WHERE IDLanguageDependant = " + id));

			LanguageAttrsAttributes texts = new LanguageAttrsAttributes { Name = "Tisch", Description = "ein Tisch" };
			// The texts are attached to this id for language 2 only.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.LangDependant.AddLangAttrsToLangDependant(id, texts, 2));
			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.LangDependant.ReadLangAttributes(2, id, ref read, "sp_read_LangAttributes"));
			Assert.Equal("Tisch", Column(read, "Name"));
			Assert.Equal("ein Tisch", Column(read, "Description"));
			// Language 3 has no texts for this id, so the read reports DBITEMNOTEXISTS.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.LangDependant.ReadLangAttributes(3, id, ref read, "sp_read_LangAttributes"));

			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.LangDependant.DeleteLanguageDependantData(id));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM LanguageDependant WHERE IDLanguageDependant = " + id));
			// After the delete, the language 2 texts stored earlier can no longer be read.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.LangDependant.ReadLangAttributes(2, id, ref read, "sp_read_LangAttributes"));
		}

		[Fact]
		public void CacheStoresAndReadsTheAccountsParent()
		{
			int parent = -1;
			// Before anything is stored for account 9301, the read returns INITIALIZED and leaves
			// parent at -1.
			Assert.Equal((int)RESULT_STATE.INITIALIZED, _micro.Cache.CacheRead(9301, ref parent));
			Assert.Equal(-1, parent);
			// CacheStore keeps the parent under the IDAccount, and the next read of 9301 returns
			// it.
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Cache.CacheStore(new AccountAttributes { IDAccount = 9301, IDParentAccount = 9300 }));
			Assert.Equal((int)RESULT_STATE.FINISHED, _micro.Cache.CacheRead(9301, ref parent));
			Assert.Equal(9300, parent);
		}

		[Fact]
		public void LayoutReads()
		{
			// Seeds one row for each layout lookup below, each under a name used only by this
			// test.
			_db.Execute("INSERT INTO PageIdent (Name, DefaultBit) VALUES ('bases-page', true); INSERT INTO ImageIdent (Name) VALUES ('bases-image');" +
				"INSERT INTO UserText (Identifier, Text) VALUES ('bases-text', 'Hello'); INSERT INTO Tag (Name) VALUES ('bases-tag');" +
				"INSERT INTO TemplateUsageType (Name) VALUES ('bases-usage'); INSERT INTO Profile (IsDefault) VALUES (true)");
			LayoutModule layout = _micro.Layout;
			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadPageIdentByName("bases-page", ref read, "sp_read_PageIdentByName"));
			Assert.Equal(true, Column(read, "DefaultBit"));
			// For the default-bit lookups, only the result code is checked here for the page; the
			// profile read below also checks IsDefault.
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadPageIdentByDefaultBit(true, ref read, "sp_read_PageIdentByDefaultBit"));
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadImageIdentByName("bases-image", ref read, "sp_read_ImageIdentByName"));
			Assert.Equal("bases-image", Column(read, "Name"));
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadUserTextByIdent("bases-text", ref read, "sp_read_UserTextByIdent"));
			Assert.Equal("Hello", Column(read, "Text"));
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadTagByName("bases-tag", ref read, "sp_read_TagByName"));
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadTemplateUsageTypeByName("bases-usage", ref read, "sp_read_TemplateUsageTypeByName"));
			Assert.Equal("bases-usage", Column(read, "Name"));
			Assert.Equal(RESULT_STATE.FINISHED, layout.ReadProfileByDefaultBit(true, ref read, "sp_read_ProfileByDefaultBit"));
			Assert.Equal(true, Column(read, "IsDefault"));

			// each read has its own not-found code
			Assert.Equal(RESULT_STATE.PAGEIDENTNOTFOUND, layout.ReadPageIdentByName("no-page", ref read, "sp_read_PageIdentByName"));
			Assert.Equal(RESULT_STATE.IMAGEIDENTNOTFOUND, layout.ReadImageIdentByName("no-image", ref read, "sp_read_ImageIdentByName"));
			// User texts have no own code: a missing identifier gives the generic DBITEMNOTEXISTS.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, layout.ReadUserTextByIdent("no-text", ref read, "sp_read_UserTextByIdent"));
			Assert.Equal(RESULT_STATE.TAGNOTFOUND, layout.ReadTagByName("no-tag", ref read, "sp_read_TagByName"));
			Assert.Equal(RESULT_STATE.TEMPLATEUSAGETYPENOTFOUND, layout.ReadTemplateUsageTypeByName("no-usage", ref read, "sp_read_TemplateUsageTypeByName"));
		}
	}
}
