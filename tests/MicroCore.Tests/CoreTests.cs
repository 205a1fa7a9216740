/*
 * Runs BaseModule's generic requests against the shared test database through the fixture's
 * module: create, read, update and delete by stored procedure, procedure execution, lookup tables,
 * external-ID maps, collection counts and pages, and reads of encrypted columns. Tests use their
 * own object type numbers (9020 to 9040) and "core-" text prefixes, and check only those rows, so
 * rows left by other tests in the shared database do not disturb the counts. The helpers build
 * note records with a long key, insert IS objects with plain SQL, and fetch cells by lower-cased
 * column name through a result's column mapping. Outcomes are checked both through the returned
 * RESULT_STATE and by querying PostgreSQL directly through the fixture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.BusinessLayer.DynSql;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Bases;
using Xunit;

namespace MicroCore.Tests
{
	/// <summary>
	/// Joins the "db" collection, so xUnit hands this class the single DatabaseFixture shared with
	/// ISObjectTests and does not run tests of the collection in parallel.
	/// </summary>
	[Collection("db")]
	public class CoreTests
	{
		/// <summary>
		/// Short alias for the expected state, which nearly every assertion compares against.
		/// </summary>
		const RESULT_STATE FINISHED = RESULT_STATE.FINISHED;
		readonly DatabaseFixture _db;
		/// <summary>
		/// The fixture's shared module; state set on it, such as key locks, outlives the test that
		/// set it.
		/// </summary>
		readonly MicroCoreModule _micro;

		public CoreTests(DatabaseFixture db)
		{
			_db = db;
			_micro = db.Micro;
		}

		/// <summary>
		/// Most tests call the generic BaseModule directly and name the stored procedure and its
		/// key parameter in each call.
		/// </summary>
		BaseModule Core
		{
			get { return _micro.Bases.BaseModule; }
		}

		// a record with a long key (IS_note)
		class NoteAttributes : BaseAttributes
		{
			public long IDNote;
			public int IDISObject;
			/// <summary>
			/// Defaults to 1 so that notes built by Note() match the intNoteType value of 1 passed
			/// to sp_read_NoteByObject in the encryption test.
			/// </summary>
			public int NoteType = 1;
			public string Body;

			/// <summary>
			/// Marks the key as long, so the created key arrives through SetPrimaryKey(long); the
			/// long-key test reads it back from IDNote and requires a value above int.MaxValue.
			/// </summary>
			public override bool IsLongPrimaryKey
			{
				get { return true; }
			}

			public override void SetPrimaryKey(long Value)
			{
				IDNote = Value;
			}
		}

		/// <summary>
		/// IDNote is left out of the mapped columns because the database's sequence supplies it on
		/// create.
		/// </summary>
		static readonly List<MappedColumn> NoteColumns = Columns("IDISObject", "NoteType", "Body");

		static List<MappedColumn> Columns(params string[] names)
		{
			// Each column has the same name on the object side and the procedure side.
			return names.Select(name => new MappedColumn(name, name)).ToList();
		}

		static BaseData Note(int idISObject, string body)
		{
			return new BaseData { Attributes = new NoteAttributes { IDISObject = idISObject, Body = body } };
		}

		static long NoteID(BaseData note)
		{
			return ((NoteAttributes)note.Attributes).IDNote;
		}

		// IS objects of one type, TextID prefix1.., ExternalID x-prefix1..
		int[] NewObjects(string prefix, int type, int count)
		{
			// Inserts the objects one statement at a time and returns their IDs in insertion
			// order. For example, prefix "core-q" with count 3 gives TextIDs core-q1 to core-q3
			// and ExternalIDs x-core-q1 to x-core-q3. Convert.ToInt32 is needed because Scalar
			// returns an object.
			return Enumerable.Range(1, count).Select(i => Convert.ToInt32(_db.Scalar("INSERT INTO IS_object (IDISObjectType, TextID, ExternalID) VALUES ("
				+ type + ", '" + prefix + i + "', 'x-" + prefix + i + "') RETURNING IDISObject"))).ToArray();
		}

		static object Column(BaseData data, string name)
		{
			// Callers pass mixed-case names such as "Body", but the mapping is looked up here in
			// lower case; the index it yields selects the cell in the row's Data.
			return data.Data[data.Data.ColumnMapping[name.ToLower()]];
		}

		static object Cell(DataList list, int row, string name)
		{
			// Uses the list-level mapping that all rows share; a slot that was never read is null
			// and cannot be passed here.
			return ((BaseData)list[row]).Data[list.ColumnMapping[name.ToLower()]];
		}

		static SqlProcedure ObjectsOfType(int type)
		{
			// Ordering by IDISObject makes row i line up with ids[i] from NewObjects, which the
			// paging tests rely on. The parameter key has no "@"; the SQL builder adds it, as the
			// ToSql test in InfrastructureTests shows for minPrice.
			QueryConfig config = new QueryConfig("IS_object") { Where = "IDISObjectType = @type", OrderBy = "IDISObject" };
			config.Parameters["type"] = type;
			return new SqlProcedure(config);
		}

		[Fact]
		public async Task LongKeyCreateReadDelete()
		{
			// Moves the note sequence to 5000000000, so the next key is past int.MaxValue
			// (2147483647) and the check below fails if the key was narrowed to int anywhere on
			// the way.
			_db.Execute("SELECT setval(pg_get_serial_sequence('is_note', 'idnote'), 5000000000)");
			BaseData note = Note(1, "plain");
			// The trailing false, false, null fill the same slots that ReadBody fills with true,
			// true and the key name when it reads encrypted notes.
			Assert.Equal(FINISHED, Core.CreateObjectRequest(note, NoteColumns, "sp_create_Note", false, false, null));
			long id = NoteID(note);
			Assert.True(id > int.MaxValue);

			BaseData read = null;
			Assert.Equal(FINISHED, Core.ReadObjectRequest(id, ref read, "sp_read_Note", "intIDNote", false, false, null));
			Assert.Equal("plain", Column(read, "Body"));
			// The async variant cannot use a ref parameter, so it returns the state and the row
			// together.
			BaseModule.ResultStateWithBaseData readAsync = await Core.ReadObjectRequestAsync(id, "sp_read_Note", "intIDNote", false, false, null);
			Assert.Equal(id, Column(readAsync.Data, "IDNote"));

			BaseData second = Note(1, "async");
			Assert.Equal(FINISHED, await Core.CreateObjectRequestAsync(second, NoteColumns, "sp_create_Note", false, false, null));
			// The sequence gives the next value, id + 1, so this also checks that the async create
			// stores the long key.
			Assert.Equal(id + 1, NoteID(second));

			Assert.Equal(FINISHED, Core.DeleteObjectRequest(id, false, "sp_delete_Note", "intIDNote"));
			Assert.Equal(FINISHED, await Core.DeleteObjectRequestAsync(id + 1, false, "sp_delete_Note", "intIDNote"));
			// count(*) is bigint in PostgreSQL, so the boxed result equals only a long 0.
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM IS_note WHERE IDNote >= " + id));
		}

		[Fact]
		public async Task AsyncCreateUpdateDelete()
		{
			ISObjectData data = new ISObjectData(true);
			// Attributes and ISObject are the same object, so the ID that the create writes back
			// can be read from data.ISObject below.
			data.Attributes = data.ISObject;
			data.ISObject.IDISObjectType = 9020;
			data.ISObject.TextID = "core-async";
			ISObjectModule objects = _micro.Bases.ISObject;
			Assert.Equal(FINISHED, await objects.CreateObjectRequestAsync(data, Columns("IDISObjectType", "CreatedOn", "ChangedOn", "ChangedBy",
				"IDCommHolder", "IDDocumentHolder", "IDLogHolder", "TextID", "ExternalID"), "sp_create_ISObject", false, false, null));
			int id = data.ISObject.IDISObject;
			Assert.Equal("core-async", _db.Scalar("SELECT TextID FROM IS_object WHERE IDISObject = " + id));

			data.ISObject.TextID = "core-async-changed";
			// VersionID is mapped so that the procedure can check it; ISObjectTests shows that a
			// stale version is refused.
			Assert.Equal(FINISHED, await objects.UpdateObjectRequestAsync(data, Columns("IDISObject", "TextID", "ExternalID", "VersionID"),
				"sp_update_ISObject", false, false, null));
			Assert.Equal("core-async-changed", _db.Scalar("SELECT TextID FROM IS_object WHERE IDISObject = " + id));

			Assert.Equal(FINISHED, await objects.DeleteObjectRequestAsync(id, false, "sp_delete_ISObject", "intIDISObject"));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM IS_object WHERE IDISObject = " + id));
		}

		[Fact]
		public async Task ReadWithLanguageFallsBackToDefaultLanguage()
		{
			int id = NewObjects("core-lang", 9021, 1)[0];
			_db.Execute("INSERT INTO IS_object_T VALUES (" + id + ", 1, 'jedna'), (" + id + ", 2, 'one')");
			BaseData read = null;
			// Language 2 has its own text, so "one" is returned even though language 1 is given as
			// the fallback.
			Assert.Equal(FINISHED, Core.ReadObjectRequestWithLang(id, ref read, "sp_read_ISObjectWithLang", "intIDISObject", 2, 1, false, false, null));
			Assert.Equal("one", Column(read, "Name"));
			// Language 3 has no text, so the fallback language 1 is used; the (long) cast
			// exercises the long-key overload with the same data.
			Assert.Equal(FINISHED, Core.ReadObjectRequestWithLang((long)id, ref read, "sp_read_ISObjectWithLang", "intIDISObject", 3, 1, false, false, null));
			Assert.Equal("jedna", Column(read, "Name"));
			// IDLanguage reports the language that was actually used (1), not the one requested
			// (3).
			Assert.Equal(1, Column(read, "IDLanguage"));
			// With language 2 as the fallback for the missing language 3, the English text comes
			// back.
			BaseModule.ResultStateWithBaseData readAsync = await Core.ReadObjectRequestWithLangAsync(id, "sp_read_ISObjectWithLang", "intIDISObject", 3, 2, false, false, null);
			Assert.Equal("one", Column(readAsync.Data, "Name"));
			// An ID that matches no object gives DBITEMNOTEXISTS rather than an error state.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, Core.ReadObjectRequestWithLang(-5, ref read, "sp_read_ISObjectWithLang", "intIDISObject", 2, 1, false, false, null));

			// one language, no default
			Assert.Equal(FINISHED, Core.ReadObjectRequest(id, ref read, "sp_read_ISObjectWithLang", "intIDISObject", 3));
			// Language 3 has no text and no fallback is given, so the object row is still returned
			// but Name is DBNull.
			Assert.Equal(DBNull.Value, Column(read, "Name"));
			Assert.Equal(FINISHED, Core.ReadObjectRequest((long)id, ref read, "sp_read_ISObjectWithLang", "intIDISObject", 1));
			Assert.Equal("jedna", Column(read, "Name"));

			// the caller's own parameters
			SqlParameter[] prms = { new SqlParameter("@intIDISObject", id), new SqlParameter("@intIDLanguage", 2) };
			// The same parameter array is passed twice. SqlClient refuses to add a SqlParameter
			// that another command's collection still holds, so the second call succeeding shows
			// the parameters are usable again after the first call.
			Assert.Equal(FINISHED, Core.ReadObjectByParams(ref read, "sp_read_ISObjectWithLang", prms));
			Assert.Equal(FINISHED, Core.ReadObjectByParams(ref read, "sp_read_ISObjectWithLang", prms));
			Assert.Equal("one", Column(read, "Name"));
		}

		[Fact]
		public void ExecuteRequestRunsAProcedure()
		{
			int id = NewObjects("core-execute", 9022, 1)[0];
			// A fresh object does not yet have version 2, so the procedure raises an error. That
			// error surfaces as SQL_QUERY_ERROR, and LastException carries the procedure's
			// message.
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, Core.ExecuteRequest("sp_check_VersionID",
				new[] { new SqlParameter("@intIDISObject", id), new SqlParameter("@intVersionID", 2) }));
			Assert.Equal("OLDVERSION", Core.LastException.Message);
			// With bitforceDelete false, the plain delete still removes an object that nothing
			// refers to.
			Assert.Equal(FINISHED, Core.ExecuteRequest("sp_delete_ISObject",
				new[] { new SqlParameter("@intIDISObject", id), new SqlParameter("@bitforceDelete", false) }));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM IS_object WHERE IDISObject = " + id));
		}

		[Fact]
		public async Task LoadLookupTables()
		{
			_db.Execute("INSERT INTO Language VALUES (9001, 'core-cs'), (9002, 'core-en')");
			Hashtable table;
			// The language table maps each name to its ID.
			Assert.Equal(FINISHED, Core.LoadIDs("sp_read_LanguageIDs", out table));
			Assert.Equal(9002, table["core-en"]);
			Assert.Equal(9001, (await Core.LoadIDsAsync("sp_read_LanguageIDs")).Table["core-cs"]);

			int[] ids = NewObjects("core-ids", 9023, 2);
			// Filtering by type 9023 leaves exactly this test's two objects, keyed by TextID.
			Assert.Equal(FINISHED, Core.LoadISObjectIDs("sp_read_ISObjectIDs", 9023, out table));
			Assert.Equal(2, table.Count);
			Assert.Equal(ids[1], table["core-ids2"]);
			Assert.Equal(ids[0], (await Core.LoadISObjectIDsAsync("sp_read_ISObjectIDs", 9023)).Table["core-ids1"]);

			// The map runs the other way here, from object ID to ExternalID. It has no type
			// filter, so it holds other tests' objects as well and only these two keys are
			// checked.
			Assert.Equal(FINISHED, Core.LoadExternalIDs("sp_read_ISObjectExternalIDs", out table));
			Assert.Equal("x-core-ids1", table[ids[0]]);
			Assert.Equal("x-core-ids2", (await Core.LoadExternalIDsAsync("sp_read_ISObjectExternalIDs")).Table[ids[1]]);
		}

		[Fact]
		public async Task ExternalIDs()
		{
			int id = NewObjects("core-ext", 9024, 1)[0];
			_db.Execute("INSERT INTO IS_object_T VALUES (" + id + ", 9003, 'ext name')");
			BaseData row = null;
			// Reads one object's external-ID row, selected by the object's ID.
			Assert.Equal(FINISHED, Core.GetExternalIDs(ref row, "sp_read_ISObjectExternalIDs", id));
			Assert.Equal("x-core-ext1", Column(row, "ExternalID"));

			StringDictionary dict;
			// Maps the value of the named property (here Name in language 9003) to the object's
			// ExternalID.
			Assert.Equal(FINISHED, Core.LoadExtIDByProp("Name", "sp_read_ISObjectExtID_ByProp", 9003, out dict));
			Assert.Equal("x-core-ext1", dict["ext name"]);
			Assert.Equal("x-core-ext1", (await Core.LoadExtIDByPropAsync("Name", "sp_read_ISObjectExtID_ByProp", 9003)).Dict["ext name"]);
			// The default variant reads the property straight from the named table. A
			// StringDictionary has string keys, so the integer ID is looked up by its text.
			Assert.Equal(FINISHED, Core.LoadExtIDByPropDefault("IDISObject", "IS_object", out dict));
			Assert.Equal("x-core-ext1", dict[id.ToString()]);
			Assert.Equal("x-core-ext1", (await Core.LoadExtIDByPropDefaultAsync("TextID", "IS_object")).Dict["core-ext1"]);

			int[] primary;
			// Resolving x-core-ext1 through the IDISObject column puts this object's ID in
			// primary[0]; an external ID that matches nothing gives DBITEMNOTEXISTS below.
			Assert.Equal(FINISHED, Core.LoadPrimaryIDsFromExtID(new[] { "IDISObject" }, new[] { "x-core-ext1" }, "sp_read_ISObjectIDFromExtID", out primary));
			Assert.Equal(id, primary[0]);
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, Core.LoadPrimaryIDsFromExtID(new[] { "IDISObject" }, new[] { "x-none" }, "sp_read_ISObjectIDFromExtID", out primary));
		}

		[Fact]
		public async Task ExecuteQueryReadsTheWholeList()
		{
			int[] ids = NewObjects("core-q", 9030, 3);
			DataList list = new DataList();
			Assert.Equal(FINISHED, Core.ExecuteQuery(ObjectsOfType(9030), ref list));
			Assert.Equal(3, list.Count);
			Assert.Equal("core-q2", Cell(list, 1, "TextID"));
			// ExecuteQuery reads every row, so the list is marked as complete.
			Assert.True(list.ReadAll);
			BaseModule.ResultStateWithDataList read = await Core.ExecuteQueryAsync(ObjectsOfType(9030), new DataList());
			// Compares the whole ID sequence in order, which holds only because ObjectsOfType
			// sorts by IDISObject.
			Assert.Equal(ids.Cast<object>(), read.List.Cast<BaseData>().Select(r => r.Data[read.List.ColumnMapping["idisobject"]]));
		}

		[Fact]
		public async Task CountPreSizesTheListAndPagesFillIt()
		{
			int[] ids = NewObjects("core-p", 9031, 5);
			DataList list = new DataList();
			int count = 0;
			// Without limits (0, 0), the count comes back as 5 and the list is sized to five empty
			// slots, ready for pages to fill.
			Assert.Equal(FINISHED, Core.ReadCollectionCount(ObjectsOfType(9031), ref list, ref count, 0, 0, false));
			Assert.Equal(5, count);
			Assert.Equal(5, list.Count);
			string query;
			// Page numbers start at 1: page 2 of size 2 reads offset (2 - 1) * 2 = 2, filling
			// slots 2 and 3 and leaving 0, 1 and 4 null. The out query is the generated SQL, and
			// its FETCH NEXT shows that paging was used.
			Assert.Equal(FINISHED, Core.ReadCollectionDataRequest(ObjectsOfType(9031), list, 2, 2, 0, out query));
			Assert.Contains("FETCH NEXT", query);
			Assert.Null(list[1]);
			Assert.Equal(ids[2], Cell(list, 2, "IDISObject"));
			Assert.Equal(ids[3], Cell(list, 3, "IDISObject"));
			Assert.Null(list[4]);
			// Page 3 of size 2 starts at offset 4, so only slot 4 is filled.
			Assert.Equal(FINISHED, (await Core.ReadCollectionDataRequestAsync(ObjectsOfType(9031), list, 2, 3, 0)).State);
			Assert.Equal(ids[4], Cell(list, 4, "IDISObject"));
			// Pages write into the existing slots instead of appending, so the list keeps its five
			// slots.
			Assert.Equal(5, list.Count);

			// the count is capped by MaxCount
			list = new DataList();
			// With a MaxCount of 4 the count stops at 4, although five objects match.
			Assert.Equal(FINISHED, Core.ReadCollectionCount(ObjectsOfType(9031), ref list, ref count, 4, 2, false));
			Assert.Equal(4, count);
		}

		[Fact]
		public async Task SmallRandomAndCountFieldLists()
		{
			int[] ids = NewObjects("core-r", 9032, 5);
			// below MinCountForCountMethod the list is read whole
			DataList list = new DataList();
			int count = 0;
			// A MaxCount of 3 caps the count below the threshold of 10, so the rows themselves are
			// read and slot 2 already holds the third object.
			Assert.Equal(FINISHED, Core.ReadCollectionCount(ObjectsOfType(9032), ref list, ref count, 3, 10, false));
			Assert.Equal(3, count);
			Assert.Equal(ids[2], Cell(list, 2, "IDISObject"));

			SqlProcedure random = ObjectsOfType(9032);
			// Giving a key column allows the random read, which draws MaxCount (3) rows from the
			// five.
			random.QueryConfig.RandomKeyColumn = "IDISObject";
			list = new DataList();
			Assert.Equal(FINISHED, Core.ReadCollectionCount(random, ref list, ref count, 3, 0, false));
			Assert.Equal(3, count);
			int[] sample = list.Cast<BaseData>().Select(r => (int)r.Data[list.ColumnMapping["idisobject"]]).ToArray();
			// Intersect removes duplicates, so 3 means three different objects from this test's
			// set were drawn.
			Assert.Equal(3, sample.Intersect(ids).Count());

			SqlProcedure withMax = ObjectsOfType(9032);
			// The extra aggregate is computed in the same query as the count and comes back
			// through values.
			withMax.CountFields.Add("MAX(IDISObject)");
			object[] values;
			Assert.Equal(FINISHED, Core.ReadCollectionCount(withMax, false, ref list, ref count, 0, 0, false, out values));
			Assert.Equal(5, count);
			// values[0] holds MAX(IDISObject), which is the last ID NewObjects returned.
			Assert.Equal(ids[4], values[0]);
			// The async form returns the count and the pre-sized list together.
			BaseModule.ResultStateWithDataList counted = await Core.ReadCollectionCountAsync(withMax, false, new DataList(), 0, 0, 0, false);
			Assert.Equal(5, counted.Count);
			Assert.Equal(5, counted.List.Count);
		}

		[Fact]
		public async Task LanguageListAndSelectedColumns()
		{
			int id = NewObjects("core-texts", 9033, 1)[0];
			_db.Execute("INSERT INTO IS_object_T VALUES (" + id + ", 9011, 'cs text'), (" + id + ", 9012, 'en text')");
			// IsLanguageDepend adds an IDLanguage = @LanguageID filter, fed from each procedure's
			// CurrentLanguageID.
			QueryConfig config = new QueryConfig("IS_object_T") { IsLanguageDepend = true, Where = "IDISObject = @obj" };
			config.Parameters["obj"] = id;
			Func<int, string[], SqlProcedure> texts = (language, fields) =>
			{
				// Every procedure shares config but gets its own language and column selection.
				SqlProcedure procedure = new SqlProcedure(config) { CurrentLanguageID = language };
				procedure.SelectedFields.AddRange(fields);
				return procedure;
			};

			DataList list = new DataList();
			string query;
			// Selecting two columns in language 9012 gives one row, the English text.
			Assert.Equal(FINISHED, Core.ReadCollectionDataRequest(texts(9012, new[] { "IDISObject", "Name" }), list, 0, 0, 0, out query));
			Assert.Single(list);
			Assert.Equal("en text", Cell(list, 0, "Name"));
			// Both the list and its row record the language they were read in.
			Assert.Equal(9012, list.IDLanguage);
			Assert.Equal(9012, ((BaseData)list[0]).IDLanguage);

			// each selection of columns has its own column map
			foreach (string[] fields in new[] { new[] { "IDISObject", "Name" }, new[] { "Name", "IDISObject" } })
			{
				list = new DataList();
				await Core.ReadCollectionDataRequestAsync(texts(9011, fields), list, 0, 0, 0);
				Assert.Equal("cs text", Cell(list, 0, "Name"));
				// In the second pass Name comes first, so these lookups pass only if the mapping
				// follows the selected order rather than one cached from the first pass.
				Assert.Equal(id, Cell(list, 0, "IDISObject"));
			}
		}

		object ReadBody(BaseModule module, long id)
		{
			BaseData read = null;
			// Reads with the encryption flags on and the key named "CoreKey". Body comes back as
			// text only while that key is open in the module's session, and as DBNull otherwise.
			Assert.Equal(FINISHED, module.ReadObjectRequest(id, ref read, "sp_read_Note", "intIDNote", true, true, "CoreKey"));
			return Column(read, "Body");
		}

		[Fact]
		public void EncryptedColumnIsReadableOnlyWithTheKeyOpen()
		{
			// Stores the CoreKey secret twice: once under the certificate CoreCert with password
			// pa55, and once under ShopAsymmetricKey.
			_db.Execute("INSERT INTO SymmetricKey VALUES ('CoreKey', 'CoreCert', pgp_sym_encrypt('core secret', 'pa55')),"
				+ " ('CoreKey', 'ShopAsymmetricKey', pgp_sym_encrypt('core secret', 'ShopAsymmetricKey'))");
			int owner = NewObjects("core-key", 9040, 1)[0];
			// The key must be open before the create, so that the Body is written encrypted.
			Core.OpenKey("CoreKey", "CoreCert", "pa55");
			BaseData note = Note(owner, "personal");
			Assert.Equal(FINISHED, Core.CreateObjectRequest(note, NoteColumns, "sp_create_Note", true, true, "CoreKey"));
			long id = NoteID(note);
			// Decrypting the column with the key's secret directly in PostgreSQL gives the plain
			// text back.
			Assert.Equal("personal", _db.Scalar("SELECT pgp_sym_decrypt(Body, 'core secret') FROM IS_note WHERE IDNote = " + id));
			// Position 0 means the plain bytes of "personal" do not appear anywhere in the stored
			// column.
			Assert.Equal(0, _db.Scalar("SELECT position(convert_to('personal', 'UTF8') in Body) FROM IS_note WHERE IDNote = " + id));

			BaseData read = null;
			// The parameter names and their values are passed as parallel arrays: the owner object
			// and note type 1.
			Assert.Equal(FINISHED, Core.ReadObjectRequest(new[] { "intIDISObject", "intNoteType" }, new object[] { owner, 1 }, ref read,
				"sp_read_NoteByObject", true, true, "CoreKey"));
			Assert.Equal("personal", Column(read, "Body"));
			// A new module has its own connection where the key was never opened, so the same read
			// returns DBNull.
			Assert.Equal(DBNull.Value, ReadBody(_db.NewModule().Bases.BaseModule, id));

			// a locked key stays open over CloseKey
			_micro.LockKey("CoreKey");
			// The lock is taken on the module that owns Core, so Core's CloseKey leaves the key
			// open.
			Core.CloseKey("CoreKey");
			Assert.Equal("personal", ReadBody(Core, id));
			_micro.UnlockKey("CoreKey");
			// Once unlocked, CloseKey really closes the key.
			Core.CloseKey("CoreKey");
			Assert.Equal(DBNull.Value, ReadBody(Core, id));

			// opened by the asymmetric key, and closed again
			Core.OpenKey("CoreKey");
			Assert.Equal("personal", ReadBody(Core, id));
			Core.CloseKey("CoreKey");
			Assert.Equal(DBNull.Value, ReadBody(Core, id));

			// A wrong password makes the decryption fail inside the database; the SqlException
			// reaches the caller instead of being turned into a result state.
			SqlException wrong = Assert.Throws<SqlException>(() => Core.OpenKey("CoreKey", "CoreCert", "wrong"));
			Assert.Equal("An error occurred during decryption.", wrong.Message);
		}
	}
}
