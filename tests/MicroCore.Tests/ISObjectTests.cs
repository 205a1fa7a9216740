/*
 * Checks ISObjectModule's create, read, versioned update, external-ID read and delete through the
 * fixture's shared module. Create builds an object with fixed values (type 3, BuiltIn true, a log
 * holder ID past the int range) and inserts it through CreateColumns and sp_create_ISObject. Each
 * test then reads the object back through the module or checks the stored row with direct SQL, and
 * uses its own TextID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Bases;
using Xunit;

namespace MicroCore.Tests
{
	[Collection("db")]
	public class ISObjectTests
	{
		readonly DatabaseFixture _db;
		readonly MicroCoreModule _micro;

		public ISObjectTests(DatabaseFixture db)
		{
			_db = db;
			_micro = db.Micro;
		}

		/// <summary>
		/// IDISObject is not listed because the create assigns it and writes it back into the
		/// object.
		/// </summary>
		static readonly List<MappedColumn> CreateColumns = Columns("IDISObjectType", "CreatedOn", "ChangedOn", "ChangedBy",
			"IDCommHolder", "IDDocumentHolder", "IDLogHolder", "TextID", "IDNest", "IsDeleted", "BuiltIn", "ExternalID", "VersionID", "IsDraft");
		/// <summary>
		/// IDISObject identifies the row to change, and VersionID carries the version that the
		/// procedure checks.
		/// </summary>
		static readonly List<MappedColumn> UpdateColumns = Columns("IDISObject", "TextID", "IDNest", "ExternalID", "VersionID", "ChangedOn");

		static List<MappedColumn> Columns(params string[] names)
		{
			List<MappedColumn> columns = new List<MappedColumn>();
			foreach (string name in names)
				columns.Add(new MappedColumn(name, name));
			return columns;
		}

		static ISObjectData NewObject(string textID)
		{
			ISObjectData data = new ISObjectData(true);
			// The module works on Attributes, so pointing it at ISObject makes the written-back ID
			// and ExternalID visible through data.ISObject.
			data.Attributes = data.ISObject;
			data.ISObject.IDISObjectType = 3;
			data.ISObject.CreatedOn = new DateTime(2026, 12, 1, 10, 30, 15);
			data.ISObject.ChangedOn = new DateTime(2026, 12, 2, 8, 0, 0);
			data.ISObject.ChangedBy = 7;
			// Larger than int.MaxValue, so it reads back intact only if the holder column is
			// handled as a long the whole way.
			data.ISObject.IDLogHolder = 5000000000L;
			data.ISObject.TextID = textID;
			data.ISObject.IDNest = 1;
			data.ISObject.BuiltIn = true;
			return data;
		}

		object Column(BaseData data, string name)
		{
			return data.Data[data.Data.ColumnMapping[name.ToLower()]];
		}

		int Create(string textID, out ISObjectData data)
		{
			data = NewObject(textID);
			// Asserting here stops a test at the create step if it fails, before it reads an ID of
			// 0.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.CreateObjectRequest(data, CreateColumns, "sp_create_ISObject", false, false, null));
			return data.ISObject.IDISObject;
		}

		[Fact]
		public void CreateAndReadRoundTripsTheTypes()
		{
			ISObjectData data;
			int id = Create("created", out data);
			Assert.True(id > 0);

			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.ReadObjectRequest(id, ref read, "sp_read_ISObject", "intIDISObject", false, false, null));
			Assert.Equal(id, Column(read, "IDISObject"));
			Assert.Equal(3, Column(read, "IDISObjectType"));
			Assert.Equal(new DateTime(2026, 12, 1, 10, 30, 15), Column(read, "CreatedOn"));
			Assert.Equal(5000000000L, Column(read, "IDLogHolder"));
			// Holders that were never set read back as DBNull, not as zero.
			Assert.Equal(DBNull.Value, Column(read, "IDStateHolder"));
			Assert.Equal(DBNull.Value, Column(read, "IDCommHolder"));
			Assert.Equal("created", Column(read, "TextID"));
			Assert.Equal(true, Column(read, "BuiltIn"));
			// NewObject sets no ExternalID, so this passes only because the create wrote the
			// stored ExternalID back into data.
			Assert.Equal(data.ISObject.ExternalID, Column(read, "ExternalID"));
		}

		[Fact]
		public async Task ReadAsyncAndMissingRow()
		{
			ISObjectData data;
			int id = Create("async", out data);
			BaseModule.ResultStateWithBaseData read = await _micro.Bases.ISObject.ReadObjectRequestAsync(id, "sp_read_ISObject", "intIDISObject", false, false, null);
			Assert.Equal(RESULT_STATE.FINISHED, read.State);
			Assert.Equal("async", Column(read.Data, "TextID"));

			BaseData missing = null;
			// An ID that matches no object gives DBITEMNOTEXISTS.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.Bases.ISObject.ReadObjectRequest(-5, ref missing, "sp_read_ISObject", "intIDISObject", false, false, null));
		}

		[Fact]
		public void UpdateGivesNewVersionAndStaleVersionIsRefused()
		{
			ISObjectData data;
			int id = Create("before", out data);
			data.ISObject.TextID = "after";
			int version;
			// The update reports the new version through the out parameter: version 1 after create
			// becomes 2.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.UpdateISObjectRequest(data, UpdateColumns, "sp_update_ISObject", false, false, null, out version));
			Assert.Equal(2, version);
			Assert.Equal("after", _db.Scalar("SELECT TextID FROM IS_object WHERE IDISObject = " + id));

			int current;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.GetObjectVersion(id, out current));
			Assert.Equal(2, current);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.CheckObjectVersion(id, 2));
			// CheckObjectVersion reports a stale version as the OLDVERSION state, whereas
			// UpdateObjectRequest below ends in SQL_QUERY_ERROR.
			Assert.Equal(RESULT_STATE.OLDVERSION, _micro.Bases.ISObject.CheckObjectVersion(id, 1));
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.Bases.ISObject.GetObjectVersion(-5, out current));

			// UpdateObjectRequest with the now stale version 1 is refused by the procedure
			data.ISObject.VersionID = 1;
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, _micro.Bases.ISObject.UpdateObjectRequest(data, UpdateColumns, "sp_update_ISObject", false, false, null));
			// With the current version 2 the update is accepted and moves the row to version 3.
			data.ISObject.VersionID = 2;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.UpdateObjectRequest(data, UpdateColumns, "sp_update_ISObject", false, false, null));
			Assert.Equal(3, _db.Scalar("SELECT VersionID FROM IS_object WHERE IDISObject = " + id));
		}

		[Fact]
		public void ReadByExternalIDAndDuplicatedExternalID()
		{
			ISObjectData data;
			Create("external", out data);
			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.ReadObjectRequestByExternalID(data.ISObject.ExternalID, 1, ref read, "sp_read_ISObjectByExternalID", false, false, null));
			Assert.Equal("external", Column(read, "TextID"));

			// Creating the same data again repeats its ExternalID, which is refused as
			// DUPLICATEDEXTERNALID.
			Assert.Equal(RESULT_STATE.DUPLICATEDEXTERNALID, _micro.Bases.ISObject.CreateObjectRequest(data, CreateColumns, "sp_create_ISObject", false, false, null));
		}

		[Fact]
		public void DeleteRemovesTheRow()
		{
			ISObjectData data;
			int id = Create("deleted", out data);
			// With force off, the delete still removes an object that has no dependants.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Bases.ISObject.DeleteObjectRequest(id, false, "sp_delete_ISObject", "intIDISObject"));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM IS_object WHERE IDISObject = " + id));
		}
	}
}
