/*
 * Role attributes: a role ID and a rights holder ID, both starting at int.MinValue. The role ID
 * serves as the primary key for the base class accessors.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	using Quaretix.ValleTra.MicroCore;
	using Quaretix.ValleTra.MicroCore.Bases;
	using Quaretix.ValleTra.MicroCore.Users.Rights;

	public class RoleAttributes : ISObjectBaseAttributes
	{
		public int IDRole = int.MinValue;
		public int IDRightsHolder = int.MinValue;
	
		public override int GetPrimaryKey()
		{
			return IDRole;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDRole = Value;
		}
	}
}
