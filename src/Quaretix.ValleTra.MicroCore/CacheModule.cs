/*
 * Keeps each account's parent account ID in the shared cache. The entry's type is MicroCoreAccount
 * plus "_Parent" and its key is the account ID as text.
 */
using System;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore
{
	public class CacheModule : BaseModule
	{
		#region constructor
		public CacheModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		#endregion

        public Int32 CacheRead(int inpAccountID, ref int outAccountParentID)
        {
            Int32 m_Result = 0;
            object obj = _MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreAccount + "_Parent", inpAccountID.ToString());
            // A miss, or a cached value that is not an int, returns 0 and leaves
            // outAccountParentID as passed in.
            if (obj is int)
            {
                outAccountParentID = (int)obj;
                m_Result = (Int32)RESULT_STATE.FINISHED;
            }

            return m_Result;
        }

        public Int32 CacheStore(Quaretix.ValleTra.MicroCore.Users.Accounts.AccountAttributes inpAccount)
        {
            Int32 m_Result = 0;
            // The stored value expires at a time 20 minutes from now.
            _MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreAccount + "_Parent", inpAccount.IDAccount.ToString(), inpAccount.IDParentAccount, DateTime.Now.AddMinutes(20));
            m_Result = (Int32)RESULT_STATE.FINISHED;

            return m_Result;
        }
    }
}
