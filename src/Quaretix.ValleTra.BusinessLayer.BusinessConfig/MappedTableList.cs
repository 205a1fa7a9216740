using System;
using System.Collections.Generic;

namespace Quaretix.ValleTra.BusinessLayer.BusinessConfig
{
	// The tables of an object; looked up by index or by property name (case-insensitive)
	public class MappedTableList : List<MappedTable>
	{
		// the object's own table, remembered by ObjectData.FindTable
		public MappedTable ThisTable { get; set; }

		// null when no table has this property
		public MappedTable this[string property]
		{
			get
			{
				foreach (MappedTable table in this)
				{
					if (string.Equals(table.Property, property, StringComparison.OrdinalIgnoreCase))
						return table;
				}
				return null;
			}
		}
	}
}
