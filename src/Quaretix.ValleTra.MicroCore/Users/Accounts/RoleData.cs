/*
 * Combines shared object data, rights-holder data and role attributes in one value-type record,
 * with the same layout as AccountGroupData.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
    using Quaretix.ValleTra.MicroCore.Bases;
    using Quaretix.ValleTra.MicroCore.Users.Rights;

    public struct RoleData
    {
        public ISObjectData ISObjectData;

        public RightsHolderData RightsHolderData;

        public RoleAttributes Role;
    }
}
