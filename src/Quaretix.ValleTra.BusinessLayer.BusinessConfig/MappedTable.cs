namespace Quaretix.ValleTra.BusinessLayer.BusinessConfig
{
	// A table an object's data comes from: the property it fills and the column prefix of its columns
	public class MappedTable
	{
		public string Property { get; set; }
		public string Prefix { get; set; }

		public MappedTable(string property, string prefix)
		{
			Property = property;
			Prefix = prefix;
		}
	}
}
