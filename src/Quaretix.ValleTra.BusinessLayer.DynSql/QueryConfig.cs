using System;
using System.Collections.Generic;

namespace Quaretix.ValleTra.BusinessLayer.DynSql
{
	// What a SqlProcedure reads: a table or view with an optional filter and order
	public class QueryConfig
	{
		// the table or view; also the label of the query in logs and column-map keys
		public string Name { get; set; }

		// rows are filtered by LanguageColumn = SqlProcedure.CurrentLanguageID
		public bool IsLanguageDepend { get; set; }
		public string LanguageColumn { get; set; }

		// filter condition in SQL, parameters written as @name, e.g. "ID_nest = @nest AND Price > @minPrice"; null for none
		public string Where { get; set; }
		// values of the @parameters in Where, by name (with or without '@')
		public Dictionary<string, object> Parameters { get; private set; }

		// ORDER BY list, e.g. "Name, ID"; null when the order does not matter
		public string OrderBy { get; set; }

		// integer key column; when set, random reads (EnumProcedureType.ReadRnd) are supported and shuffle by it
		public string RandomKeyColumn { get; set; }

		public QueryConfig(string name)
		{
			Name = name;
			LanguageColumn = "IDLanguage";
			Parameters = new Dictionary<string, object>();
		}
	}
}
