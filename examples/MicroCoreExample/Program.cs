using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.Misc.Cache;
using Quaretix.ValleTra.Misc.Logging;

namespace MicroCoreExample
{
	// Builds a MicroCoreModule on the SQL Server stand-in (started by scripts/example.sh) and runs a few IS object jobs.
	public static class Program
	{
		/// <summary>
		/// Each name serves as both the attributes field and the procedure parameter name, so every
		/// name listed must exist under both roles.
		/// </summary>
		static List<MappedColumn> Columns(params string[] fields)
		{
			List<MappedColumn> columns = new List<MappedColumn>();
			foreach (string field in fields)
				columns.Add(new MappedColumn(field, field));
			return columns;
		}

		static void Print(string job, RESULT_STATE state, BaseData row)
		{
			Console.WriteLine(job + ": " + state);
			// A null row prints only the job and state line.
			if (row == null)
				return;
			// ColumnMapping pairs each column name with its index into row.Data; DBNull values are
			// printed as NULL.
			foreach (KeyValuePair<string, int> column in row.Data.ColumnMapping)
				Console.WriteLine("  " + column.Key + " = " + (row.Data[column.Value] is DBNull ? "NULL" : row.Data[column.Value]));
		}

		public static int Main()
		{
			string port = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") ?? "14330";
			string logFolder = Path.Combine(Path.GetTempPath(), "microcore-example");
			Hashtable config = new Hashtable();
			config["ConfigPath"] = logFolder;
			MicroCoreModule micro = new MicroCoreModule(
				new DBEngine("Server=127.0.0.1," + port + ";Database=microcore;User ID=sa;Password=x;Encrypt=False;"),
				new LogObject(logFolder), new CacheManager(), config);

			ISObjectData data = new ISObjectData(true);
			data.Attributes = data.ISObject;
			data.ISObject.IDISObjectType = 1;
			data.ISObject.CreatedOn = data.ISObject.ChangedOn = new DateTime(2026, 5, 1, 12, 0, 0);
			data.ISObject.ChangedBy = 1;
			data.ISObject.TextID = "example";
			data.ISObject.IDNest = 1;
			RESULT_STATE state = micro.Bases.ISObject.CreateObjectRequest(data, Columns("IDISObjectType", "CreatedOn", "ChangedOn",
				"ChangedBy", "IDCommHolder", "IDDocumentHolder", "IDLogHolder", "TextID", "IDNest", "ExternalID", "VersionID"),
				"sp_create_ISObject", false, false, null);
			int id = data.ISObject.IDISObject;
			Console.WriteLine("create: " + state + ", new IDISObject " + id);

			BaseData read = null;
			// read starts as null and is passed by ref for the request to fill; it is reset to
			// null again before the second read.
			state = micro.Bases.ISObject.ReadObjectRequest(id, ref read, "sp_read_ISObject", "intIDISObject", false, false, null);
			Print("read", state, read);

			data.ISObject.TextID = "example, updated";
			data.ISObject.ChangedOn = new DateTime(2026, 5, 2, 8, 30, 0);
			int version;
			state = micro.Bases.ISObject.UpdateISObjectRequest(data, Columns("IDISObject", "TextID", "IDNest", "ExternalID", "VersionID", "ChangedOn", "ChangedBy"),
				"sp_update_ISObject", false, false, null, out version);
			Console.WriteLine("update: " + state + ", new version " + version);

			int current;
			state = micro.Bases.ISObject.GetObjectVersion(id, out current);
			Console.WriteLine("version: " + state + ", " + current);
			// A fixed version 1 is checked alongside the current version returned by
			// GetObjectVersion just above.
			Console.WriteLine("check version 1: " + micro.Bases.ISObject.CheckObjectVersion(id, 1));
			Console.WriteLine("check version " + current + ": " + micro.Bases.ISObject.CheckObjectVersion(id, current));

			read = null;
			state = micro.Bases.ISObject.ReadObjectRequest(id, ref read, "sp_read_ISObject", "intIDISObject", false, false, null);
			Print("read again", state, read);
			// The exit code is 0 only when the final read reports FINISHED.
			return state == RESULT_STATE.FINISHED ? 0 : 1;
		}
	}
}
