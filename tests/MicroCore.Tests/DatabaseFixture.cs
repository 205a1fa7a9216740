/*
 * Creates a newly named PostgreSQL database, runs the .sql scripts from the repository's db folder
 * in ordinal file-name order, then starts a TdsServer on that database and builds the shared
 * MicroCoreModule, which reaches it with a SQL Server-style connection string. Execute and Scalar
 * go straight to PostgreSQL on a fresh, unpooled connection for each call, for seeding rows and
 * checking stored ones. Dispose stops the server, clears Npgsql's pools and drops the database
 * with FORCE.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using Npgsql;
using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Cache;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore;
using SqlServerStandIn;
using Xunit;

namespace MicroCore.Tests
{
	/// <summary>
	/// A fresh PostgreSQL database loaded from db/, the SQL Server stand-in in front of it, and one
	/// MicroCoreModule built on it the way a caller builds it.
	/// </summary>
	public sealed class DatabaseFixture : IDisposable
	{
		public readonly MicroCoreModule Micro;
		public readonly string LogFolder;
		readonly string _adminConnection;
		readonly string _databaseName;
		readonly string _databaseConnection;
		readonly TdsServer _server;

		public DatabaseFixture()
		{
			// The MICROCORE_PG_ADMIN environment variable replaces the default admin connection.
			_adminConnection = Environment.GetEnvironmentVariable("MICROCORE_PG_ADMIN")
				?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
			// Twelve lower-case hex characters make the name unique for each run and valid as an
			// unquoted identifier in CREATE DATABASE.
			_databaseName = "microcore_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
			using (NpgsqlConnection admin = new NpgsqlConnection(_adminConnection))
			{
				admin.Open();
				new NpgsqlCommand("CREATE DATABASE " + _databaseName, admin).ExecuteNonQuery();
			}
			// With pooling off, a closed connection really closes and does not stay open in a
			// pool.
			_databaseConnection = new NpgsqlConnectionStringBuilder(_adminConnection) { Database = _databaseName, Pooling = false }.ToString();
			string dbFolder = FindRepoFolder("db");
			// Ordinal sorting makes the script order depend only on file names: "02_b.sql" runs
			// before "10_a.sql".
			foreach (string file in Directory.GetFiles(dbFolder, "*.sql").OrderBy())
				Execute(File.ReadAllText(file));

			// Port 0 lets the server pick a free port; NewModule reads the chosen one back from
			// _server.Port.
			_server = new TdsServer(0, _databaseConnection);
			_server.Start();
			// The log folder is named after the database, so parallel runs do not share log files.
			LogFolder = Path.Combine(Path.GetTempPath(), _databaseName);
			Micro = NewModule();
		}

		/// <summary>A MicroCoreModule with its own connection (session) to the stand-in.</summary>
		public MicroCoreModule NewModule()
		{
			// Each call creates a new DBEngine and so a separate session, as the encryption test
			// relies on.
			string connection = "Server=127.0.0.1," + _server.Port + ";Database=" + _databaseName + ";User ID=sa;Password=x;Encrypt=False;";
			Hashtable config = new Hashtable();
			config["ConfigPath"] = LogFolder;
			return new MicroCoreModule(new DBEngine(connection), new LogObject(LogFolder), new CacheManager(), config);
		}

		/// <summary>Runs SQL on PostgreSQL directly (test data, checks of stored rows).</summary>
		public void Execute(string sql)
		{
			using (NpgsqlConnection connection = new NpgsqlConnection(_databaseConnection))
			{
				connection.Open();
				new NpgsqlCommand(sql, connection).ExecuteNonQuery();
			}
		}

		public object Scalar(string sql)
		{
			using (NpgsqlConnection connection = new NpgsqlConnection(_databaseConnection))
			{
				connection.Open();
				return new NpgsqlCommand(sql, connection).ExecuteScalar();
			}
		}

		// the repository's folder of that name, found from this source file's place
		static string FindRepoFolder(string name, [CallerFilePath] string sourceFile = null)
		{
			// Walks up from this source file's directory (taken from CallerFilePath) to the first
			// ancestor that holds both the requested folder and "src".
			for (DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(sourceFile)); dir != null; dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, name)) && Directory.Exists(Path.Combine(dir.FullName, "src")))
					return Path.Combine(dir.FullName, name);
			throw new DirectoryNotFoundException(name);
		}

		public void Dispose()
		{
			_server.Stop();
			// Releases any pooled Npgsql connections before the database is dropped.
			NpgsqlConnection.ClearAllPools();
			using (NpgsqlConnection admin = new NpgsqlConnection(_adminConnection))
			{
				admin.Open();
				new NpgsqlCommand("DROP DATABASE IF EXISTS " + _databaseName + " WITH (FORCE)", admin).ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// Ties the name "db" to DatabaseFixture, so classes marked [Collection("db")] share one
	/// instance.
	/// </summary>
	[CollectionDefinition("db")]
	public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
	{
	}

	static class Extensions
	{
		public static string[] OrderBy(this string[] files)
		{
			// Sorts in place and returns the same array, so the caller sees the sorted order.
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}
	}
}
