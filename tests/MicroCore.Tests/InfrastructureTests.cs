/*
 * Builds every input in memory and checks the results directly. ToSql is compared as SQL text and
 * parameter values, lists and attribute trees are saved to memory streams and loaded back whole or
 * in part, and cache entries are read before and after they expire. The modules here are built by
 * NewModule against an unreachable engine, so the only database call, in WriteErrorWritesALine,
 * fails and is expected to be logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using Quaretix.ValleTra.BusinessLayer.DynSql;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.Misc.Cache;
using Quaretix.ValleTra.Misc.Logging;
using Xunit;

namespace MicroCore.Tests
{
	// What runs without a database: dynamic SQL, disc-cache streams, the cache, hashing, key locks, error log
	public class InfrastructureTests
	{
		/// <summary>
		/// Flattens the parameters into a name-to-value map, so assertions can compare them
		/// regardless of their order in the array.
		/// </summary>
		static Dictionary<string, object> Params(SqlParameter[] prms)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (SqlParameter p in prms)
				result[p.ParameterName] = p.Value;
			return result;
		}

		[Fact]
		public void ToSqlBuildsEachProcedureType()
		{
			QueryConfig config = new QueryConfig("product_view") { Where = "Price > @minPrice", OrderBy = "Name", IsLanguageDepend = true };
			config.Parameters["minPrice"] = 10;
			SqlProcedure proc = new SqlProcedure(config) { CurrentLanguageID = 2 };
			// The user's Where is wrapped in parentheses before the language filter is appended
			// with AND, so an OR inside it cannot bypass the filter.
			const string from = "SELECT * FROM product_view WHERE (Price > @minPrice) AND IDLanguage = @LanguageID ORDER BY Name";
			CommandType type;
			SqlParameter[] prms;
			EnumProcedureType effective;

			Assert.Equal(from, proc.ToSql(EnumProcedureType.ReadAll, out type, out prms, out effective));
			Assert.Equal(CommandType.Text, type);
			// @LanguageID is added with CurrentLanguageID's value next to the user's @minPrice.
			Assert.Equal(new Dictionary<string, object> { { "@minPrice", 10 }, { "@LanguageID", 2 } }, Params(prms));

			// page 3 of 10 rows, cut at maxCount 25; a page behind maxCount reads nothing
			Assert.Equal(from + " OFFSET @RowOffset ROWS FETCH NEXT @RowCount ROWS ONLY",
				proc.ToSql(EnumProcedureType.ReadPage, false, out type, out prms, 3, 10, out effective, 25));
			Assert.Equal(EnumProcedureType.ReadPage, effective);
			// Page 3 of size 10 starts at (3 - 1) * 10 = 20.
			Assert.Equal(20, Params(prms)["@RowOffset"]);
			// Rows 20 to 29 would pass maxCount 25, so the page is cut to 25 - 20 = 5 rows.
			Assert.Equal(5, Params(prms)["@RowCount"]);
			// Page 4 would start at 30, past maxCount 25, so the query gets the always-false
			// filter 1 = 0 and returns no rows.
			Assert.Contains("AND 1 = 0 ORDER BY", proc.ToSql(EnumProcedureType.ReadPage, false, out type, out prms, 4, 10, out effective, 25));
			// no page size reads everything, maxCount limits it
			proc.ToSql(EnumProcedureType.ReadPage, false, out type, out prms, 1, 0, out effective, 7);
			// A page size of 0 turns the read into ReadAll, still limited to maxCount (7) rows.
			Assert.Equal(EnumProcedureType.ReadAll, effective);
			Assert.Equal(7, Params(prms)["@RowCount"]);

			proc.CountFields.Add("SUM(Price)");
			// Adding any count field turns SelectedFieldsForCount on.
			Assert.True(proc.SelectedFieldsForCount);
			// The count query adds the extra aggregate after COUNT(*) and drops the ORDER BY.
			Assert.Equal("SELECT COUNT(*), SUM(Price) FROM product_view WHERE (Price > @minPrice) AND IDLanguage = @LanguageID",
				proc.ToSql(EnumProcedureType.Count, out type, out prms, out effective));

			// random reads need a key to shuffle by
			Assert.False(proc.IsSupportedRndMethod());
			proc.ToSql(EnumProcedureType.ReadRnd, false, out type, out prms, 0, 0, out effective, 5);
			// Without a key column the random read is not supported, so the builder falls back to
			// ReadAll.
			Assert.Equal(EnumProcedureType.ReadAll, effective);
			config.RandomKeyColumn = "ID";
			string rnd = proc.ToSql(EnumProcedureType.ReadRnd, false, out type, out prms, 0, 0, out effective, 5);
			Assert.Equal(EnumProcedureType.ReadRnd, effective);
			// Rows are ordered by the key times @RndFactor plus @RndShift, modulo 2147483647; the
			// key is cast to BIGINT first so that the product cannot overflow int.
			Assert.Contains("ORDER BY ((CAST(ID AS BIGINT) * @RndFactor + @RndShift) % 2147483647) * ", rnd);
			Assert.Equal(5, Params(prms)["@RowCount"]);
			Assert.True(Params(prms).ContainsKey("@RndFactor"));

			SqlProcedure plain = new SqlProcedure(new QueryConfig("nest"));
			plain.SelectedFields.AddRange(new[] { "IDNest", "TextID" });
			Assert.Equal("SELECT IDNest, TextID FROM nest", plain.ToSql(EnumProcedureType.ReadAll, out type, out prms, out effective));
			// With no parameters the array is null, not empty.
			Assert.Null(prms);

			SqlParameter[] logged = { new SqlParameter("@a", 1), new SqlParameter("b", "it's") };
			// The missing "@" is added to "b", and strings are written as N'...' with the single
			// quote doubled.
			Assert.Equal("@a=1, @b=N'it''s'", SqlProcedure.ParamsToString(logged));
			// Each parameter becomes a DECLARE whose type follows its value: int for 1,
			// nvarchar(max) for the string.
			Assert.Equal("DECLARE @a int = 1;\nDECLARE @b nvarchar(max) = N'it''s';\n", SqlProcedure.SetParamsToString(logged));
		}

		static BaseData Row(params object[] values)
		{
			BaseData row = new BaseData();
			row.Data.AddRange(values);
			return row;
		}

		[Fact]
		public void DataListSavedToStreamLoadsWholeAndInPart()
		{
			DateTime changed = new DateTime(2026, 3, 4, 5, 6, 7);
			DataList list = new DataList { UsedQuery = "SELECT 1", MaxLevel = 2, DataLoadedFromDBTime = changed.AddDays(1) };
			list.ColumnMapping.Add("id", 0);
			list.ColumnMapping.Add("name", 1);
			// The list loaded below has no mapping entry for this name, so it does not survive the
			// stream.
			list.ColumnMapping.Add("CONSTRAINT_pk", 5);
			// The cell types are mixed (decimal, DateTime, long, DBNull, bool, short, double,
			// byte), and the assertions check that each comes back as the same type.
			list.Add(Row(1, "one", 1.5m, changed));
			list.Add(null);
			list.Add(Row(3L, DBNull.Value, true, (short)4));
			list.Add(Row(4, "four", 2.25, (byte)9));
			list.ReadAll = true;
			Assert.True(list.ReadAll);

			MemoryStream stream = new MemoryStream(), index = new MemoryStream();
			int start, count;
			// Slot 1 is a gap, so the last run of full rows is slots 2 and 3: start 2, count 2.
			// The index comes to 4 * sizeof(int) = 16 bytes for this four-slot list.
			list.SaveToStream(stream, index, out start, out count);
			// the last run of full rows
			Assert.Equal(2, start);
			Assert.Equal(2, count);
			Assert.Equal(4 * sizeof(int), index.Length);

			stream.Position = 0;
			DataList whole = new DataList(stream);
			Assert.True(whole.ReadAll);
			Assert.Equal(2, whole.MaxLevel);
			Assert.Equal("SELECT 1", whole.UsedQuery);
			Assert.Equal(new Dictionary<string, int> { { "id", 0 }, { "name", 1 } }, whole.ColumnMapping);
			Assert.Equal(4, whole.Count);
			Assert.Null(whole[1]);
			Assert.Equal(new object[] { 1, "one", 1.5m, changed }, ((BaseData)whole[0]).Data.ToArray());
			Assert.Equal(new object[] { 3L, DBNull.Value, true, (short)4 }, ((BaseData)whole[2]).Data.ToArray());
			Assert.Equal(changed.AddDays(1), whole.DataLoadedFromDBTime);

			stream.Position = 0;
			// Loads only the run saved at start 2 with count 2: the list keeps its four slots,
			// slot 0 stays null, and the long in slot 2 stays a long.
			DataList part = new DataList(stream, index, 2, 2);
			Assert.Equal(4, part.Count);
			Assert.Null(part[0]);
			Assert.Equal(new object[] { 4, "four", 2.25, (byte)9 }, ((BaseData)part[3]).Data.ToArray());
			Assert.Equal(3L, ((BaseData)part[2]).Data[0]);

			// a list without gaps is one block
			DataList full = new DataList();
			full.Add(Row(1));
			full.SaveToStream(new MemoryStream(), new MemoryStream(), out start, out count);
			// SaveToStream signals a list without gaps with -1 for both start and count.
			Assert.Equal(-1, start);
			Assert.Equal(-1, count);

			// the serialization members keep each cell; a row they leave empty saves as nulls
			DataList small = new DataList();
			small.ColumnMapping.Add("id", 0);
			small.ColumnMapping.Add("name", 1);
			small.Add(Row(1, "one"));
			small.Add(null);
			SerializationInfo info = new SerializationInfo(typeof(DataList), new FormatterConverter());
			small.GetObjectData(info, new StreamingContext());
			DataList copy = new DataList(info, new StreamingContext());
			Assert.Equal(new object[] { 1, "one" }, ((BaseData)copy[0]).Data.ToArray());
			stream = new MemoryStream();
			copy.SaveToStream(stream, new MemoryStream(), out start, out count);
			stream.Position = 0;
			// Slot 1 was null in the original; after the serialization round trip and a save, it
			// loads back as a row of two DBNull values.
			Assert.Equal(new object[] { DBNull.Value, DBNull.Value }, ((BaseData)new DataList(stream)[1]).Data.ToArray());
		}

		static ObjectAttributes Item(int id, string textID)
		{
			// IDStateHolder is a long and CreatedOn a DateTime, so the cache round trip checks
			// both of these types.
			return new ObjectAttributes(new ISObjectAttributes { IDISObject = id, TextID = textID, IDStateHolder = 5L, CreatedOn = new DateTime(2026, 1, 2) });
		}

		static string TextID(ObjectAttributes item)
		{
			return ((ISObjectAttributes)item.Attributes).TextID;
		}

		[Fact]
		public void ObjectAttributesTreeSavedAndLoaded()
		{
			ObjectAttributes root = Item(1, "root");
			// Children are stored by name, one as a single item and, below, one as a list
			// containing a null slot.
			root.Add("owner", Item(2, "owner"));
			ObjectAttributesList items = new ObjectAttributesList { ReadAll = true };
			items.Add(Item(10, "a"));
			items.Add(null);
			items.Add(Item(12, "c"));
			items.Add(Item(13, "d"));
			root.Add("items", items);

			MemoryStream stream = new MemoryStream();
			root.SaveToCache(stream);
			stream.Position = 0;
			ObjectAttributes loaded = new ObjectAttributes();
			// LoadFromCache restores the attributes' type, the children by name, and the list's
			// ReadAll flag and null slot from the same stream.
			loaded.LoadFromCache(stream);

			ISObjectAttributes attrs = (ISObjectAttributes)loaded.Attributes;
			Assert.Equal(1, attrs.IDISObject);
			Assert.Equal("root", attrs.TextID);
			Assert.Equal(5L, attrs.IDStateHolder);
			Assert.Equal(new DateTime(2026, 1, 2), attrs.CreatedOn);
			Assert.Equal("owner", TextID(loaded.children["owner"]));
			ObjectAttributesList loadedItems = Assert.IsType<ObjectAttributesList>(loaded.children["items"]);
			Assert.True(loadedItems.ReadAll);
			Assert.Equal(4, loadedItems.Count);
			Assert.Null(loadedItems[1]);
			Assert.Equal("d", TextID(loadedItems[3]));

			// the list as a disc-cache item, whole and from its index
			MemoryStream data = new MemoryStream(), index = new MemoryStream();
			int start, count;
			// The list follows the same start/count rule as DataList: its last run of full items
			// is 2 and 3.
			items.SaveToStream(data, index, out start, out count);
			Assert.Equal(2, start);
			Assert.Equal(2, count);
			data.Position = 0;
			Assert.Equal("c", TextID(new ObjectAttributesList(data)[2]));
			data.Position = 0;
			ObjectAttributesList part = new ObjectAttributesList(data, index, 2, 2);
			Assert.Equal(4, part.Count);
			Assert.Null(part[0]);
			Assert.Equal(12, ((ISObjectAttributes)part[2].Attributes).IDISObject);
			Assert.Equal("d", TextID(part[3]));

			// a cache file whose attributes were replaced by another type is refused
			MemoryStream altered = new MemoryStream();
			new BinaryFormatter().Serialize(altered, new ArrayList { "x" });
			new BinaryWriter(altered).Write(0);
			altered.Position = 0;
			// The stream holds an ArrayList where attributes are expected, and the loader throws
			// instead of accepting it.
			Assert.Throws<SerializationException>(() => new ObjectAttributes().LoadFromCache(altered));
		}

		[Fact]
		public void CacheManagerHonoursExpiry()
		{
			CacheManager cache = new CacheManager();
			// The numbers 7, 0, 0, 0, 0 belong to the entry's key; the entry expires 300 ms after
			// it is added.
			cache.Add(CacheObjectTypes.MicroCoreFunctionRight, "r", "granted", 7, 0, 0, 0, 0, 3, DateTime.Now.AddMilliseconds(300));
			cache.Add(CacheObjectTypes.MicroCoreAccount, "old", "gone", DateTime.Now.AddSeconds(-1));
			cache.Add(CacheObjectTypes.MicroCoreAccount, "acc", 42, DateTime.Now.AddMinutes(30));

			Assert.Equal("granted", cache.Get(CacheObjectTypes.MicroCoreFunctionRight, "r", 7, 0, 0, 0, 0));
			// A different key number (8) or a different object type misses the entry.
			Assert.Null(cache.Get(CacheObjectTypes.MicroCoreFunctionRight, "r", 8, 0, 0, 0, 0));
			Assert.Null(cache.Get(CacheObjectTypes.MicroCoreSession, "r", 7, 0, 0, 0, 0));
			// An entry added with an expiry already past is never returned.
			Assert.Null(cache.Get(CacheObjectTypes.MicroCoreAccount, "old"));
			Assert.Equal(42, cache.Get(CacheObjectTypes.MicroCoreAccount, "acc"));
			// 400 ms is past the 300 ms expiry, so the first entry is gone afterwards.
			Thread.Sleep(400);
			Assert.Null(cache.Get(CacheObjectTypes.MicroCoreFunctionRight, "r", 7, 0, 0, 0, 0));
			// The key-only Get and the Get with five zeros find the same entry.
			Assert.Equal(42, cache.Get(CacheObjectTypes.MicroCoreAccount, "acc", 0, 0, 0, 0, 0));
		}

		static MicroCoreModule NewModule(string logFolder)
		{
			Hashtable config = new Hashtable();
			config["ConfigPath"] = logFolder;
			// nothing listens on port 1: the engine opens its connection only when a job runs
			return new MicroCoreModule(new DBEngine("Server=127.0.0.1,1;Database=none;User ID=sa;Password=x;Encrypt=False;Connect Timeout=2;"),
				new LogObject(logFolder), new CacheManager(), config);
		}

		[Fact]
		public void HashAndLockedKeys()
		{
			string hash = null;
			Assert.Equal(RESULT_STATE.FINISHED, MicroCoreModule.CreateHashMD5("password", ref hash));
			// CreateHashMD5 is static and needs no module; the result is compared with a fixed
			// expected string.
			Assert.Equal("sIHb6F4ew//D1OfQInQAzQ==", hash);

			MicroCoreModule micro = NewModule(Path.GetTempPath());
			Assert.False(micro.IsLockedKey("PersonalDataKey"));
			micro.LockKey("PersonalDataKey");
			micro.LockKey("PERSONALDATAKEY");
			micro.UnlockKey("personaldatakey");
			// Locks are counted per key, and key names ignore case: two locks and one unlock leave
			// the key locked.
			Assert.True(micro.IsLockedKey("PersonalDataKey"));
			micro.UnlockKey("PersonalDataKey");
			Assert.False(micro.IsLockedKey("PersonalDataKey"));
			// An extra unlock leaves the key unlocked and raises no error.
			micro.UnlockKey("PersonalDataKey");
			Assert.False(micro.IsLockedKey("PersonalDataKey"));
		}

		[Fact]
		public async Task WriteErrorWritesALine()
		{
			string folder = Path.Combine(Path.GetTempPath(), "microcore-log-" + Guid.NewGuid().ToString("N"));
			MicroCoreModule micro = NewModule(folder);
			// Errors go to the file named by LogFileIdentifier.DATABASELAYER inside the configured
			// folder.
			string log = Path.Combine(folder, LogFileIdentifier.DATABASELAYER + ".log");
			try
			{
				// The exception is actually thrown so that it has a stack trace, which puts the
				// test's name into the logged line.
				throw new InvalidOperationException("first\nfailure");
			}
			catch (Exception e)
			{
				micro.WriteError(e);
				// LastError keeps the raw message with its newline; the log line shows the newline
				// as " | ".
				Assert.Equal("first\nfailure", micro.LastError);
			}
			await micro.WriteErrorAsync(new Exception("second"));
			string[] lines = File.ReadAllLines(log);
			Assert.Equal(2, lines.Length);
			Assert.Contains("\tREQUEST_AND_SYSTEM\tfirst | failure", lines[0]);
			Assert.Contains("WriteErrorWritesALine", lines[0]);
			// An exception that was never thrown has no stack trace, so the line ends with "second
			// | " and an empty last field.
			Assert.EndsWith("\tsecond | \t", lines[1]);

			// a job whose database call fails logs it and says so
			BaseData read = null;
			// Nothing answers at port 1, so the call fails within the two-second connect timeout.
			// The job reports SQL_QUERY_ERROR, sets LastError with the procedure name as a prefix,
			// wraps the SqlException in LastException, and writes a third log line.
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, micro.Bases.ISObject.ReadObjectRequest(1, ref read, "sp_read_ISObject", "intIDISObject", false, false, null));
			Assert.StartsWith("sp_read_ISObject: ", micro.LastError);
			Assert.IsType<SqlException>(micro.LastException.InnerException);
			Assert.Equal(3, File.ReadAllLines(log).Length);
			// Removes the temporary log folder.
			Directory.Delete(folder, true);
		}
	}
}
