/*
 * Record for a rights holder: IDRightsHolder is the primary key, with int.MinValue meaning unset,
 * and HolderType is what gets stored.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
	/// <summary>
	/// Summary description for RightsHolderAttributes.
	/// </summary>
	
		public class RightsHolderAttributes: BaseAttributes
		{
			public int IDRightsHolder = int.MinValue;
			public EnumRightHolderType HolderType;

			public RightsHolderAttributes()
			{
			}			
			public override int GetPrimaryKey()
			{
				return this.IDRightsHolder;
			}

			public override void SetPrimaryKey(int Value)
			{
				this.IDRightsHolder = Value;
			}
		}
	
}
