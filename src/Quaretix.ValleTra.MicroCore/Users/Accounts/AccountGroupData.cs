/*
 * Combines shared object data, rights-holder data and account group attributes in one value-type
 * record, the same shape RoleData uses.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
    using Quaretix.ValleTra.MicroCore.Bases;
    using Quaretix.ValleTra.MicroCore.Users.Rights;

    public struct AccountGroupData
    {
        public ISObjectData ISObjectData;

        public RightsHolderData RightsHolderData;

        public AccountGroupAttributes AccountGroup;
    }
}
