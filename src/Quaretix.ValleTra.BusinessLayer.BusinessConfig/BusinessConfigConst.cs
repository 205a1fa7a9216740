namespace Quaretix.ValleTra.BusinessLayer.BusinessConfig
{
	public static class BusinessConfigConst
	{
		// an id that is not set (as BaseData.IDLanguage and DataList.IDLanguage use -1)
		public const int UNDEFINED_ID_VALUE = -1;

		// property name under which the object's own table is registered in a MappedTableList
		public const string THIS_TABLE_PROPERTY = "this";
	}
}
