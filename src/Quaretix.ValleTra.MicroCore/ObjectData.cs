/*
 * An ArrayList of loaded data that also carries the mapped tables, a column-name-to-index map, a
 * language id and load flags. FindTable resolves a property name to its MappedTable. An empty name
 * or THIS_TABLE_PROPERTY means the object's own table, and that lookup is cached in
 * Tables.ThisTable. TablesToStr and ColumnsToStr list names for diagnostics.
 */
using System;
using System.Collections.Generic;

using Quaretix.ValleTra.BusinessLayer.BusinessConfig;


namespace Quaretix.ValleTra.MicroCore
{
	public class ObjectData : System.Collections.ArrayList
    {
        public ObjectData()
            : this(0)
        {

        }

		public MappedTableList Tables = new MappedTableList( );
        public Dictionary<string, int> ColumnMapping = new Dictionary<string, int>();
        public int IDLanguage = BusinessConfigConst.UNDEFINED_ID_VALUE;
        public bool OnlyShortData = false;

        public ObjectData(int Capacity)
			: base(Capacity)
		{

		}

        /// <summary>
        /// Example: with Property "" and no cached ThisTable, Tables[""] is tried first; if that is
        /// null, the lookup falls back to Tables[THIS_TABLE_PROPERTY], and the result is cached. A
        /// null result is cached too, so the next call searches again. Other names are looked up
        /// lower-cased.
        /// </summary>
        public MappedTable FindTable(string Property)
        {
            bool savePropertyAsThis = false;
            if ((Property == String.Empty) || (Property == Quaretix.ValleTra.BusinessLayer.BusinessConfig.BusinessConfigConst.THIS_TABLE_PROPERTY))
            {
                if (Tables.ThisTable != null) return Tables.ThisTable;
                savePropertyAsThis = true;
            }
            string prop = Property.ToLower();
            MappedTable result = Tables[prop];
            if ((result == null) && (prop == String.Empty)) result = Tables[BusinessConfigConst.THIS_TABLE_PROPERTY];
            if (savePropertyAsThis) Tables.ThisTable = result;
            return result;
        }

        public string TablesToStr()
        {
            string result = string.Empty;
            // Every name is followed by a comma, so tables "a" and "b" give "a,b,", and an empty
            // list gives an empty string.
            for(int i=0; i<Tables.Count; i++) result += Tables[i].Property + ",";
            return result;
        }

        public string ColumnsToStr()
        {
            string result = string.Empty;
            foreach (object key in ColumnMapping.Keys)
            {
                result += key.ToString() + ",";
            }
            return result;
        }


        public string FindPropertyByPrefix(string Prefix)
        {
            for (int i = 0; i < Tables.Count; i++)
            {
                // The prefix comparison ignores case, and the first matching table wins.
                // String.Empty is returned when no table matches.
                if (Tables[i].Prefix.ToLower().CompareTo(Prefix.ToLower()) == 0) return Tables[i].Property;
            }
            return String.Empty;
        }

        public string QueryConfigName
        {
            get;
            set;
        }
		
		public bool IsLoadedFromCache
		{
			get;
			set;
		}

		public DateTime LoadedFromDBTime
		{
			get;
			set;
		}

        public bool HasConstraints
        {
            get;
            set;
        }
	}
}
