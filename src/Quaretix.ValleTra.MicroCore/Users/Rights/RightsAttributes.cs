/*
 * Plain record for one right row: the ID fields start at int.MinValue to mark them unset, IDRight
 * serves as the primary key, and Right defaults to false.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Summary description for RightsData.
	/// </summary>

		public class RightsAttributes: BaseAttributes
		{
			public int IDRight = int.MinValue;
			public int IDRightsHolder = int.MinValue;
			public int IDISObject = int.MinValue;
			public int IDFunctionClass = int.MinValue;
			public bool Right = false;


			public RightsAttributes()
			{
			}
			public override int GetPrimaryKey()
			{
				return this.IDRight;
			}
			public override void SetPrimaryKey(int Value)
			{
				this.IDRight = Value;
			}
		}
	
}
