namespace Quaretix.ValleTra.BusinessLayer.BusinessConfig
{
	// Maps a public field of an attributes object to a stored-procedure parameter
	public class MappedColumn
	{
		// name of the public field on the attributes object
		public string Property { get; set; }
		// parameter name without '@'
		public string Name { get; set; }
		// send the value as SqlDbType.NText
		public bool IsNText { get; set; }

		public MappedColumn(string property, string name)
			: this(property, name, false)
		{
		}

		public MappedColumn(string property, string name, bool isNText)
		{
			Property = property;
			Name = name;
			IsNText = isNText;
		}
	}
}
