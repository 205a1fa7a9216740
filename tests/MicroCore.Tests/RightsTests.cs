/*
 * Integration tests for rights checks, function classes, rights holders, rights to IS objects,
 * sessions and logout, run against the shared database and the shared MicroCoreModule. Each test
 * draws fresh ids from a static counter, seeds Account, Rights, RightsToISObject, FunctionClass or
 * SessionTable rows with raw SQL, calls the module and checks status codes and ref results.
 * Several tests then change or delete the seeded rows and call again, expecting the earlier answer
 * back from the module's cache. That check only holds because fresh ids guarantee the first call
 * cannot already be cached from another test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Users.Logging;
using Quaretix.ValleTra.MicroCore.Users.Rights;
using Xunit;

namespace MicroCore.Tests
{
	[Collection("db")]
	public class RightsTests
	{
		readonly DatabaseFixture _db;
		readonly MicroCoreModule _micro;
		/// <summary>
		/// Static because xUnit creates a new class instance per test. Keeping it static makes the
		/// ids unique across the whole run, not just within one test.
		/// </summary>
		static int _lastID = 7100000;

		public RightsTests(DatabaseFixture db)
		{
			_db = db;
			_micro = db.Micro;
		}

		static int NewID()
		{
			// Interlocked keeps the ids unique even if increments happen on several threads.
			return Interlocked.Increment(ref _lastID);
		}

		// an account whose rights holder has the same id
		int NewAccount()
		{
			// One id for both the account and its rights holder lets tests pass the account
			// wherever a holder is expected, as the GrantFunction calls do.
			int id = NewID();
			_db.Execute("INSERT INTO Account (IDAccount, IDRightsHolder) VALUES (" + id + ", " + id + ")");
			return id;
		}

		void GrantFunction(int holder, int functionClass, string isObject, bool right)
		{
			// isObject is SQL text so callers can pass "NULL" for a function-level right bound to
			// no object. The bool prints as True or False, which PostgreSQL reads as a boolean
			// literal. "right" is quoted because RIGHT is a reserved word.
			_db.Execute("INSERT INTO Rights (IDRightsHolder, IDFunctionClass, IDISObject, \"right\") VALUES (" + holder + ", " + functionClass + ", " + isObject + ", " + right + ")");
		}

		/// <summary>
		/// Builds a MappedColumn list in which both names of each entry are the same string.
		/// </summary>
		static List<MappedColumn> Columns(params string[] names)
		{
			List<MappedColumn> columns = new List<MappedColumn>();
			foreach (string name in names)
				columns.Add(new MappedColumn(name, name));
			return columns;
		}

		[Fact]
		public void FunctionClassCreateUpdateAndDuplicatedName()
		{
			// The create list carries IDISObject while the update list carries the key
			// IDFunctionClass instead. Each request maps only the columns its list names.
			List<MappedColumn> create = Columns("IDISObject", "Description", "ShortName", "DefaultRight");
			List<MappedColumn> update = Columns("IDFunctionClass", "Description", "ShortName", "DefaultRight");
			FunctionClassAttributtes first = new FunctionClassAttributtes { IDISObject = NewID(), Description = "Orders", ShortName = "fc-orders", DefaultRight = true };
			BaseData data = new BaseData { Attributes = first };
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.FunctionClass.CreateObjectRequest(data, create, "sp_create_FunctionClass", false, false, null));
			// The query uses first.IDFunctionClass, so a successful create writes the new id back
			// into the attributes object.
			Assert.Equal(true, _db.Scalar("SELECT DefaultRight FROM FunctionClass WHERE IDFunctionClass = " + first.IDFunctionClass));

			FunctionClassAttributtes second = new FunctionClassAttributtes { IDISObject = NewID(), ShortName = "fc-orders" };
			BaseData secondData = new BaseData { Attributes = second };
			// Reusing the short name "fc-orders" is reported as DUPLICATEDOBJECT. Renaming the
			// same attributes then lets the retried create finish.
			Assert.Equal(RESULT_STATE.DUPLICATEDOBJECT, _micro.Users.Rights.FunctionClass.CreateObjectRequest(secondData, create, "sp_create_FunctionClass", false, false, null));
			second.ShortName = "fc-invoices";
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.FunctionClass.CreateObjectRequest(secondData, create, "sp_create_FunctionClass", false, false, null));

			second.Description = "Invoices";
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.FunctionClass.UpdateObjectRequest(secondData, update, "sp_update_FunctionClass", false, false, null));
			Assert.Equal("Invoices", _db.Scalar("SELECT Description FROM FunctionClass WHERE IDFunctionClass = " + second.IDFunctionClass));
			second.ShortName = "fc-orders";
			// Updating to a short name another class already holds gives the same DUPLICATEDOBJECT
			// as the create does.
			Assert.Equal(RESULT_STATE.DUPLICATEDOBJECT, _micro.Users.Rights.FunctionClass.UpdateObjectRequest(secondData, update, "sp_update_FunctionClass", false, false, null));
			// any other error keeps the base result
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, _micro.Users.Rights.FunctionClass.CreateObjectRequest(secondData, create, "sp_missing_FunctionClass", false, false, null));
		}

		[Fact]
		public void CheckRightsFunctionExecuteFromDatabaseThenCache()
		{
			int account = NewAccount(), granted = NewID(), unknown = NewID();
			GrantFunction(account, granted, "NULL", true);
			bool result = false;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecute(account, granted, ref result));
			Assert.True(result);
			// A function class with no Rights row for the holder still finishes, with result
			// false.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecute(account, unknown, ref result));
			Assert.False(result);

			// the second answer comes from the cache although the database changed
			_db.Execute("DELETE FROM Rights WHERE IDRightsHolder = " + account);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecute(account, granted, ref result));
			Assert.True(result);
		}

		[Fact]
		public void CheckRightsFunctionExecuteToISObjectPrefersTheObjectRight()
		{
			// The holder gets a function-level grant (NULL object) and an object-level refusal for
			// the same function.
			int account = NewAccount(), function = NewID(), refused = NewID(), other = NewID();
			GrantFunction(account, function, "NULL", true);
			GrantFunction(account, function, refused.ToString(), false);
			bool result = true;
			// The object's own row wins over the function-level grant, while the object with no
			// row of its own falls back to the grant and gets true.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecuteToISObject(account, function, refused, ref result));
			Assert.False(result);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecuteToISObject(account, function, other, ref result));
			Assert.True(result);

			// cached per object; the function-level answer is not overwritten by an object's answer
			_db.Execute("DELETE FROM Rights WHERE IDRightsHolder = " + account);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecuteToISObject(account, function, refused, ref result));
			Assert.False(result);
			// CheckRightsFunctionExecute was not called before for this pair, so its false comes
			// from the emptied table. A true here would mean the object checks had stored their
			// answers under the function-level key.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsFunctionExecute(account, function, ref result));
			Assert.False(result);
		}

		[Fact]
		public void CheckRightsForSessionGrantsAndRefusesThenAnswersFromCache()
		{
			int account = NewAccount(), session = NewID(), granted = NewID(), refused = NewID();
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (" + session + ", now(), true, " + account + ")");
			_db.Execute("INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, ACCESS) VALUES (" + granted + ", " + account + ", 1)");
			string reason = string.Empty;
			short result = 0;
			// The account argument is 0 and the session is given, so the account is resolved
			// through the session. The seeded ACCESS 1 gives 1, and an object with no row gives 0.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRights(0, granted, (short)0, session, ref reason, ref result));
			Assert.Equal(1, result);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRights(0, refused, (short)0, session, ref reason, ref result));
			Assert.Equal(0, result);

			_db.Execute("UPDATE RightsToISObject SET ACCESS = 0 WHERE IDRightsHolder = " + account);
			// ACCESS is now 0 in the table, yet the result stays 1 because it is served from the
			// cache.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRights(0, granted, (short)0, session, ref reason, ref result));
			Assert.Equal(1, result);

			// Session -1 does not exist, and that is reported as SQL_QUERY_ERROR rather than a
			// refusal.
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, _micro.Users.Rights.RightsChecking.CheckRights(0, granted, (short)0, -1, ref reason, ref result));
		}

		[Fact]
		public void CheckRightsForAccountChecksTheRightType()
		{
			int account = NewAccount(), isObject = NewID();
			_db.Execute("INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, WRITE, DELETE) VALUES (" + isObject + ", " + account + ", 1, 0)");
			string reason = string.Empty;
			short result = 0;
			// This overload takes the right type as an int and has no reason argument. The others
			// take a short and a ref reason.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRights(account, 5, isObject, (int)EnumRightType.WRITE, ref result));
			Assert.Equal(1, result);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRights(account, 5, isObject, (short)EnumRightType.DELETE, ref reason, ref result));
			Assert.Equal(0, result);
			// ACCESS is not set in the insert, and checking it also gives 0.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRights(account, 5, isObject, (short)EnumRightType.ACCESS, ref reason, ref result));
			Assert.Equal(0, result);
		}

		[Fact]
		public void CheckRightsToISObjectFromDatabaseThenCache()
		{
			int account = NewAccount(), isObject = NewID();
			_db.Execute("INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, READ) VALUES (" + isObject + ", " + account + ", 1)");
			string reason = string.Empty;
			short result = 0;
			// The right types are passed as raw numbers: 6 gives 1 and 7 gives 0 for this row.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsToISObject(account, isObject, 6, ref reason, ref result));
			Assert.Equal(1, result);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsToISObject(account, isObject, 7, ref reason, ref result));
			Assert.Equal(0, result);
			_db.Execute("DELETE FROM RightsToISObject WHERE IDRightsHolder = " + account);
			// The row is gone, yet type 6 still answers 1 from the cache.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsToISObject(account, isObject, 6, ref reason, ref result));
			Assert.Equal(1, result);
		}

		[Fact]
		public void CheckRightsToFunctionClassUsesTheDefaultRight()
		{
			int account = NewAccount();
			// Convert.ToInt32 accepts the id whether the driver returns it as int or long. Both
			// classes default to true.
			int byDefault = Convert.ToInt32(_db.Scalar("INSERT INTO FunctionClass (ShortName, DefaultRight) VALUES ('fc-default', true) RETURNING IDFunctionClass"));
			int refused = Convert.ToInt32(_db.Scalar("INSERT INTO FunctionClass (ShortName, DefaultRight) VALUES ('fc-refused', true) RETURNING IDFunctionClass"));
			// An explicit false Rights row for this holder overrides the class's true
			// DefaultRight.
			GrantFunction(account, refused, "NULL", false);
			string reason = string.Empty;
			short result = 0;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsToFunctionClass(account, byDefault, ref reason, ref result));
			Assert.Equal(1, result);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsToFunctionClass(account, refused, ref reason, ref result));
			Assert.Equal(0, result);
			_db.Execute("UPDATE FunctionClass SET DefaultRight = false WHERE IDFunctionClass = " + byDefault);
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsChecking.CheckRightsToFunctionClass(account, byDefault, ref reason, ref result));
			// DefaultRight is now false in the table, yet the answer stays 1 because it comes from
			// the cache.
			Assert.Equal(1, result);
		}

		[Fact]
		public void ReadRightsByBindEntities()
		{
			int holder = NewID(), function = NewID(), isObject = NewID();
			GrantFunction(holder, function, isObject.ToString(), true);
			BaseData data = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsToISObject.ReadByBindEntities(holder, function, isObject, ref data, "sp_read_RightsByBindEntities"));
			// The column is looked up by its lower-case name "right" in the mapping.
			Assert.Equal(true, data.Data[data.Data.ColumnMapping["right"]]);
			// No row exists for object int.MinValue, so the read reports DBITEMNOTEXISTS.
			Assert.Equal(RESULT_STATE.DBITEMNOTEXISTS, _micro.Users.Rights.RightsToISObject.ReadByBindEntities(holder, function, int.MinValue, ref data, "sp_read_RightsByBindEntities"));
		}

		[Fact]
		public void StoreReadAndUpdateRightsToISObject()
		{
			int holder = NewID(), isObject = NewID(), id = 0;
			RightsToISObject rights = new RightsToISObject { READ = 1, WRITE = 1 };
			// Success is the raw int 4, and the new row id is returned through the ref argument.
			Assert.Equal(4, _micro.Users.Rights.RightsToISObject.StoreRightsToISObject(isObject, holder, rights, ref id));
			Assert.Equal(holder, _db.Scalar("SELECT IDRightsHolder FROM RightsToISObject WHERE IDRightsToISObject = " + id));

			RightsToISObject read = new RightsToISObject();
			Assert.Equal(4, _micro.Users.Rights.RightsToISObject.GetRightsToISObject(isObject, holder, ref read));
			// The expected value names every field the read should set: the granted flags plus the
			// holder and object ids. All other fields are expected at their defaults.
			Assert.Equal(new RightsToISObject { READ = 1, WRITE = 1, IDRightsHolder = holder, IDISObject = isObject }, read);

			read.WRITE = 0;
			read.DELETE = 1;
			Assert.Equal(4, _micro.Users.Rights.RightsToISObject.UpdateRightsToISObject(isObject, holder, read));
			// PostgreSQL's || turns the two ints into the text "0 1", so one query checks that
			// WRITE was cleared and DELETE was set.
			Assert.Equal("0 1", _db.Scalar("SELECT WRITE || ' ' || DELETE FROM RightsToISObject WHERE IDRightsToISObject = " + id));
		}

		[Fact]
		public void RightsHolderCreateAndItsRights()
		{
			RightsHolderData holderData = new RightsHolderData(true);
			holderData.RightsHolder.HolderType = EnumRightHolderType.ROLE;
			int holder = 0;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Rights.RightsHolder.StoreRightsHolderData(holderData, ref holder));
			// The ROLE holder type is stored as the number 3.
			Assert.Equal(3, _db.Scalar("SELECT HolderType FROM RightsHolder WHERE IDRightsHolder = " + holder));

			int first = NewID(), second = NewID(), id = 0;
			RightsHolderModule module = _micro.Users.Rights.RightsHolder;
			// The second object is added before the first, so the sorted read below can only
			// return them in id order if the ORDER BY is applied.
			Assert.Equal(4, module.AddRightsToISObjectToRightsHolder(second, holder, new RightsToISObject { ACCESS = 1 }, ref id));
			Assert.Equal(4, module.AddRightsToISObjectToRightsHolder(first, holder, new RightsToISObject { EXECUTE = 1 }, ref id));
			// The update replaces the whole rights value, so EXECUTE from the earlier add is read
			// back as 0.
			Assert.Equal(4, module.UpdateRightsHolderRghtsToISObject(first, holder, new RightsToISObject { CHANGERIGHTS = 1 }));
			RightsToISObject read = new RightsToISObject();
			Assert.Equal(4, module.ReadRightsHolderRightsToISObject(first, holder, ref read));
			Assert.Equal(1, read.CHANGERIGHTS);
			Assert.Equal(0, read.EXECUTE);

			int count = 0;
			Assert.Equal(RESULT_STATE.FINISHED, module.ReadRightHolderCountRights(0, holder, ref count));
			Assert.Equal(2, count);
			ArrayList list = new ArrayList();
			// The last argument is appended to the query, with t as the alias of the rights table.
			// An unknown column there is reported as SQL_QUERY_ERROR.
			Assert.Equal(RESULT_STATE.FINISHED, module.ReadRightHolderRights(0, holder, ref list, "ORDER BY t.IDISObject"));
			Assert.Equal(new[] { first, second }, new[] { ((RightsToISObject)list[0]).IDISObject, ((RightsToISObject)list[1]).IDISObject });
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, module.ReadRightHolderRights(0, holder, ref list, "ORDER BY nothing"));
		}

		[Fact]
		public void ReadSessionAndItsOwnerFromDatabaseThenCache()
		{
			int session = NewID(), account = NewID();
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (" + session + ", '2026-03-04 10:20:30', true, " + account + ")");
			SessionAttributes read = new SessionAttributes();
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Logging.Session.ReadSession(session, ref read));
			Assert.Equal(new DateTime(2026, 3, 4, 10, 20, 30), read.LoggedIn);
			Assert.Equal(account, read.IDAccount);
			// LoggedOut is NULL in the row and is read back as DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, read.LoggedOut);

			_db.Execute("UPDATE SessionTable SET IDAccount = 1 WHERE IDSession = " + session);
			int owner = 0;
			// The owner is changed in the table after ReadSession, yet the first account comes
			// back, so this read does not query the table again. Session -1 yields
			// SQL_QUERY_ERROR.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Logging.Session.ReadSessionOwnerAccountID(session, ref owner));
			Assert.Equal(account, owner);
			Assert.Equal(RESULT_STATE.SQL_QUERY_ERROR, _micro.Users.Logging.Session.ReadSessionOwnerAccountID(-1, ref owner));
		}

		[Fact]
		public void LogoutDeactivatesTheSessionAndStoresTheLoggedRequest()
		{
			int session = NewID();
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (" + session + ", now(), true, 5)");
			// Counts all LoggedRequest rows before the call. The later check of exactly one more
			// row relies on tests in the "db" collection not running at the same time.
			long logged = (long)_db.Scalar("SELECT count(*) FROM LoggedRequest");
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Logging.UserLogout.UserLogoutRequest(session));
			// Logout must both clear Active and set LoggedOut for this query to return true.
			Assert.Equal(true, _db.Scalar("SELECT NOT Active AND LoggedOut IS NOT NULL FROM SessionTable WHERE IDSession = " + session));
			Assert.Equal(logged + 1, _db.Scalar("SELECT count(*) FROM LoggedRequest"));
		}
	}
}
