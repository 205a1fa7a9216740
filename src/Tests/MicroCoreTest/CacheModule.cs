using System;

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

            return m_Result;
        }

        public Int32 CacheStore(Quaretix.ValleTra.MicroCore.Users.Accounts.AccountAttributes inpAccount)
        {
            Int32 m_Result = 0;

            return m_Result;
        }
    }
}
