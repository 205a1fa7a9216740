using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace Quaretix.ValleTra.BusinessLayer.DynSql
{
	// Builds the SQL text that reads a QueryConfig: all rows, a count, a page or a random sample.
	// The text is plain SQL that SQL Server and PostgreSQL both accept: names are not quoted,
	// values travel as @parameters, paging is ORDER BY .. OFFSET .. ROWS FETCH NEXT .. ROWS ONLY.
	public class SqlProcedure
	{
		// modulus of the random order: the prime 2^31-1
		private const string RND_MODULUS = "2147483647";

		public QueryConfig QueryConfig { get; private set; }

		// columns read by the row queries; empty = all columns
		public SelectedFieldList SelectedFields { get; private set; }

		// aggregate expressions read after COUNT(*) by the count query, e.g. "SUM(Price)"
		public SelectedFieldList CountFields { get; private set; }

		// the language the rows are read in when QueryConfig.IsLanguageDepend
		public int CurrentLanguageID { get; set; }

		public SqlProcedure(QueryConfig queryConfig)
		{
			QueryConfig = queryConfig;
			SelectedFields = new SelectedFieldList();
			CountFields = new SelectedFieldList();
			CurrentLanguageID = -1;
		}

		// the count query returns more than the count (the CountFields values)
		public bool SelectedFieldsForCount
		{
			get { return CountFields.Count > 0; }
		}

		// this query is read as a random sample (it has a key to shuffle by)
		public bool IsSupportedRndMethod()
		{
			return !string.IsNullOrEmpty(QueryConfig.RandomKeyColumn);
		}

		// a table or view can always be counted
		public bool IsSupportedCountMethod()
		{
			return true;
		}

		public string ToSql(EnumProcedureType requested, out CommandType cmdType, out SqlParameter[] prms, out EnumProcedureType effective)
		{
			return ToSql(requested, false, out cmdType, out prms, 0, 0, out effective, 0);
		}

		// pageIndex counts from 1; maxCount <= 0 means no limit.
		// effective: ReadPage without a page size reads everything (ReadAll); ReadRnd without a
		// random key reads the first maxCount rows in the configured order (ReadAll).
		// shortDataRequired: a QueryConfig has one column set, so short data is the same set.
		public string ToSql(EnumProcedureType requested, bool shortDataRequired, out CommandType cmdType, out SqlParameter[] prms,
			int pageIndex, int pageSize, out EnumProcedureType effective, int maxCount)
		{
			effective = requested;
			if (requested == EnumProcedureType.ReadPage && pageSize <= 0)
				effective = EnumProcedureType.ReadAll;
			else if (requested == EnumProcedureType.ReadRnd && !IsSupportedRndMethod())
				effective = EnumProcedureType.ReadAll;

			List<SqlParameter> parameters = new List<SqlParameter>();
			List<string> conditions = new List<string>();
			if (!string.IsNullOrEmpty(QueryConfig.Where))
				conditions.Add("(" + QueryConfig.Where + ")");
			foreach (KeyValuePair<string, object> p in QueryConfig.Parameters)
				parameters.Add(new SqlParameter(ParamName(p.Key), p.Value ?? DBNull.Value));
			if (QueryConfig.IsLanguageDepend)
			{
				conditions.Add(QueryConfig.LanguageColumn + " = @LanguageID");
				parameters.Add(new SqlParameter("@LanguageID", CurrentLanguageID));
			}

			string orderBy = string.IsNullOrEmpty(QueryConfig.OrderBy) ? null : QueryConfig.OrderBy;
			int offset = 0;
			int fetch = maxCount;
			if (effective == EnumProcedureType.ReadPage)
			{
				offset = (Math.Max(pageIndex, 1) - 1) * pageSize;
				fetch = pageSize;
				if (maxCount > 0 && offset + fetch > maxCount)
				{
					fetch = maxCount - offset;
					if (fetch <= 0)
					{
						// the page lies behind maxCount: nothing to read
						conditions.Add("1 = 0");
						fetch = 1;
					}
				}
			}
			else if (effective == EnumProcedureType.ReadRnd)
			{
				// A shuffle both servers accept (SQL Server has NEWID(), PostgreSQL random(), neither has the other):
				// x = (key * a + b) mod p, ordered by x * x mod p (p = 2^31-1, products stay below 2^62);
				// a and b are drawn here, so every call gives another order. Squaring breaks the
				// regular pattern that x alone shows for consecutive keys.
				string x = "((CAST(" + QueryConfig.RandomKeyColumn + " AS BIGINT) * @RndFactor + @RndShift) % " + RND_MODULUS + ")";
				orderBy = x + " * " + x + " % " + RND_MODULUS;
				parameters.Add(new SqlParameter("@RndFactor", Random.Shared.Next(1, int.MaxValue)));
				parameters.Add(new SqlParameter("@RndShift", Random.Shared.Next(0, int.MaxValue)));
			}

			StringBuilder sql = new StringBuilder("SELECT ");
			if (effective == EnumProcedureType.Count)
			{
				sql.Append("COUNT(*)");
				foreach (string field in CountFields)
					sql.Append(", ").Append(field);
			}
			else
				sql.Append(SelectedFields.Count == 0 ? "*" : string.Join(", ", SelectedFields));
			sql.Append(" FROM ").Append(QueryConfig.Name);
			if (conditions.Count > 0)
				sql.Append(" WHERE ").Append(string.Join(" AND ", conditions));

			if (effective != EnumProcedureType.Count)
			{
				bool limited = effective == EnumProcedureType.ReadPage || fetch > 0;
				// OFFSET .. FETCH needs an ORDER BY; (SELECT NULL) orders by nothing in both servers
				if (orderBy == null && limited)
					orderBy = "(SELECT NULL)";
				if (orderBy != null)
					sql.Append(" ORDER BY ").Append(orderBy);
				if (limited)
				{
					sql.Append(" OFFSET @RowOffset ROWS FETCH NEXT @RowCount ROWS ONLY");
					parameters.Add(new SqlParameter("@RowOffset", offset));
					parameters.Add(new SqlParameter("@RowCount", fetch));
				}
			}

			cmdType = CommandType.Text;
			prms = parameters.Count > 0 ? parameters.ToArray() : null;
			return sql.ToString();
		}

		// "@a=1, @b=N'x'": the arguments of a procedure call as they would follow EXEC
		public static string ParamsToString(SqlParameter[] prms)
		{
			if (prms == null)
				return string.Empty;
			List<string> items = new List<string>();
			foreach (SqlParameter p in prms)
			{
				if (p != null)
					items.Add(ParamName(p.ParameterName) + "=" + Literal(p.Value));
			}
			return string.Join(", ", items);
		}

		// "DECLARE @a int = 1;" lines that, put before the SQL text, make it runnable on its own
		public static string SetParamsToString(SqlParameter[] prms)
		{
			if (prms == null)
				return string.Empty;
			StringBuilder result = new StringBuilder();
			foreach (SqlParameter p in prms)
			{
				if (p != null)
					result.Append("DECLARE ").Append(ParamName(p.ParameterName)).Append(' ').Append(TypeName(p.SqlDbType))
						.Append(" = ").Append(Literal(p.Value)).Append(";\n");
			}
			return result.ToString();
		}

		private static string ParamName(string name)
		{
			return name.StartsWith("@") ? name : "@" + name;
		}

		private static string TypeName(SqlDbType type)
		{
			switch (type)
			{
				case SqlDbType.NVarChar:
				case SqlDbType.NChar:
				case SqlDbType.NText:
					return "nvarchar(max)";
				case SqlDbType.VarChar:
				case SqlDbType.Char:
				case SqlDbType.Text:
					return "varchar(max)";
				case SqlDbType.VarBinary:
				case SqlDbType.Binary:
				case SqlDbType.Image:
					return "varbinary(max)";
				case SqlDbType.Decimal:
					return "decimal(38, 10)";
				case SqlDbType.Variant:
					return "sql_variant";
				default:
					return type.ToString().ToLowerInvariant();
			}
		}

		// a T-SQL literal of a parameter value
		private static string Literal(object value)
		{
			if (value == null || value is DBNull)
				return "NULL";
			if (value is bool)
				return (bool)value ? "1" : "0";
			if (value is DateTime)
				return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
			if (value is byte[])
				return "0x" + Convert.ToHexString((byte[])value);
			if (value is Guid)
				return "'" + value.ToString() + "'";
			if (value is string || value is char)
				return "N'" + value.ToString().Replace("'", "''") + "'";
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return "N'" + value.ToString().Replace("'", "''") + "'";
		}
	}
}
