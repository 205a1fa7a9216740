namespace Quaretix.ValleTra.BusinessLayer.DynSql
{
	// What SqlProcedure.ToSql builds
	public enum EnumProcedureType
	{
		// all rows (at most maxCount when one is given)
		ReadAll,
		// one page of pageSize rows, pageIndex counted from 1
		ReadPage,
		// a random sample of maxCount rows
		ReadRnd,
		// the number of rows
		Count
	}
}
