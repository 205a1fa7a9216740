using System;
using System.Collections.Generic;

namespace Quaretix.ValleTra.BusinessLayer.DynSql
{
	// Column expressions of a select list; empty means all columns (*)
	public class SelectedFieldList : List<string>
	{
		// Identifies the column set, so that column maps of different selections are cached apart
		public string GetHashKey()
		{
			if (Count == 0)
				return "*";
			return string.Join(",", this).ToLowerInvariant();
		}
	}
}
