using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Quaretix.ValleTra.DatabaseLayer
{
	// Runs stored procedures and SQL text on one SQL Server session.
	// The instance keeps a single open connection: symmetric keys opened by
	// OPEN SYMMETRIC KEY and a running transaction are session state.
	// Readers are returned open; the caller closes them (one open reader at a time:
	// a reader still open when the next command starts is closed then).
	// Parameter values equal to INT_NULL_VALUE / DATETIME_NULL_VALUE go as NULL.
	// SqlException reaches the caller unchanged.
	public class DBEngine
	{
		// Values of attribute fields that stand for NULL in the database
		public const int INT_NULL_VALUE = int.MinValue;
		public static readonly DateTime DATETIME_NULL_VALUE = DateTime.MinValue;

		private readonly string _ConnectionString;
		private readonly object _Lock = new object();
		private SqlConnection _Connection = null;
		private SqlTransaction _Transaction = null;
		private SqlCommand _ReaderCommand = null;
		private SqlDataReader _Reader = null;

		public DBEngine(string connectionString)
		{
			_ConnectionString = connectionString;
		}

		#region Readers

		public SqlDataReader ExecuteReader(string procName, SqlParameter[] prms)
		{
			return _Reader = CreateReaderCommand(CommandType.StoredProcedure, procName, prms).ExecuteReader();
		}

		public SqlDataReader ExecuteReader(CommandType type, string text, SqlParameter[] prms)
		{
			return _Reader = CreateReaderCommand(type, text, prms).ExecuteReader();
		}

		// name is the caller's label of the query (procedure or QueryConfig name)
		public SqlDataReader ExecuteReaderTypedParams(string name, CommandType type, string text, SqlParameter[] prms)
		{
			return _Reader = CreateReaderCommand(type, text, prms).ExecuteReader();
		}

		public async Task<SqlDataReader> ExecuteReaderAsync(string procName, SqlParameter[] prms)
		{
			SqlCommand cmd = CreateReaderCommand(CommandType.StoredProcedure, procName, prms);
			return _Reader = await cmd.ExecuteReaderAsync();
		}

		public async Task<SqlDataReader> ExecuteReaderAsync(string name, CommandType type, string text, SqlParameter[] prms)
		{
			SqlCommand cmd = CreateReaderCommand(type, text, prms);
			return _Reader = await cmd.ExecuteReaderAsync();
		}

		public async Task<SqlDataReader> ExecuteReaderAsync(CommandType type, string text, SqlParameter[] prms)
		{
			SqlCommand cmd = CreateReaderCommand(type, text, prms);
			return _Reader = await cmd.ExecuteReaderAsync();
		}

		#endregion

		#region Non queries

		public int ExecuteNonQuery(string name, CommandType type, string text, SqlParameter[] prms)
		{
			return ExecuteNonQuery(type, text, prms);
		}

		public int ExecuteNonQuery(CommandType type, string text, SqlParameter[] prms)
		{
			using (SqlCommand cmd = CreateCommand(type, text, prms))
			{
				try
				{
					return cmd.ExecuteNonQuery();
				}
				finally
				{
					// output values stay in the caller's parameters; detach them so they can be used again
					cmd.Parameters.Clear();
				}
			}
		}

		public int ExecuteNonQuery(CommandType type, string text)
		{
			return ExecuteNonQuery(type, text, null);
		}

		public async Task<int> ExecuteNonQueryAsync(string name, CommandType type, string text, SqlParameter[] prms)
		{
			using (SqlCommand cmd = CreateCommand(type, text, prms))
			{
				try
				{
					return await cmd.ExecuteNonQueryAsync();
				}
				finally
				{
					cmd.Parameters.Clear();
				}
			}
		}

		public int ExecuteProcedureNonQuery(string procName, SqlParameter[] prms)
		{
			return ExecuteNonQuery(CommandType.StoredProcedure, procName, prms);
		}

		public Task<int> ExecuteProcedureNonQueryAsync(string procName, SqlParameter[] prms)
		{
			return ExecuteNonQueryAsync(procName, CommandType.StoredProcedure, procName, prms);
		}

		#endregion

		#region Scalars

		public object ExecuteScalar(string procName, SqlParameter[] prms)
		{
			return ExecuteScalar(procName, CommandType.StoredProcedure, procName, prms);
		}

		public object ExecuteScalar(string name, CommandType type, string text, SqlParameter[] prms)
		{
			using (SqlCommand cmd = CreateCommand(type, text, prms))
			{
				try
				{
					return cmd.ExecuteScalar();
				}
				finally
				{
					cmd.Parameters.Clear();
				}
			}
		}

		public async Task<object> ExecuteScalarAsync(string name, CommandType type, string text, SqlParameter[] prms)
		{
			using (SqlCommand cmd = CreateCommand(type, text, prms))
			{
				try
				{
					return await cmd.ExecuteScalarAsync();
				}
				finally
				{
					cmd.Parameters.Clear();
				}
			}
		}

		#endregion

		// Rolls back the transaction of this session, if one is running
		public void RollbackTransaction()
		{
			lock (_Lock)
			{
				if (_Transaction == null)
					return;
				try
				{
					if (_Transaction.Connection != null)
						_Transaction.Rollback();
				}
				finally
				{
					_Transaction.Dispose();
					_Transaction = null;
				}
			}
		}

		#region Connection

		// The session's connection, opened on first use and reopened when it broke
		private SqlConnection GetConnection()
		{
			lock (_Lock)
			{
				if (_Connection != null && (_Connection.State == ConnectionState.Closed || _Connection.State == ConnectionState.Broken))
				{
					// the session is gone and its transaction with it
					if (_Transaction != null)
					{
						_Transaction.Dispose();
						_Transaction = null;
					}
					_Connection.Dispose();
					_Connection = null;
				}
				if (_Connection == null)
				{
					SqlConnection conn = new SqlConnection(_ConnectionString);
					conn.Open();
					_Connection = conn;
				}
				return _Connection;
			}
		}

		private SqlCommand CreateCommand(CommandType type, string text, SqlParameter[] prms)
		{
			ReleaseReader();
			SqlCommand cmd = GetConnection().CreateCommand();
			cmd.CommandType = type;
			cmd.CommandText = text;
			if (_Transaction != null)
				cmd.Transaction = _Transaction;
			if (prms != null && prms.Length > 0)
			{
				foreach (SqlParameter prm in prms)
					if (prm.Direction != ParameterDirection.Output && IsNullMarker(prm.Value))
					{
						SqlDbType dbType = prm.SqlDbType;
						prm.Value = DBNull.Value;
						prm.SqlDbType = dbType;
					}
				cmd.Parameters.AddRange(prms);
			}
			return cmd;
		}

		// The reader's command is kept until the next command starts, then lets go of the caller's parameters
		private SqlCommand CreateReaderCommand(CommandType type, string text, SqlParameter[] prms)
		{
			SqlCommand cmd = CreateCommand(type, text, prms);
			_ReaderCommand = cmd;
			return cmd;
		}

		// Closes the previous reader, if the caller left it open, and detaches its command's parameters
		private void ReleaseReader()
		{
			if (_Reader != null && !_Reader.IsClosed)
				_Reader.Close();
			_Reader = null;
			if (_ReaderCommand != null)
			{
				_ReaderCommand.Parameters.Clear();
				_ReaderCommand.Dispose();
				_ReaderCommand = null;
			}
		}

		private static bool IsNullMarker(object value)
		{
			return (value is int && (int)value == INT_NULL_VALUE) || (value is long && (long)value == INT_NULL_VALUE)
				|| (value is double && (double)value == INT_NULL_VALUE) || (value is DateTime && (DateTime)value == DATETIME_NULL_VALUE);
		}

		#endregion
	}
}
