/*
 * Declares GenISObjectData, a BaseData that also carries a Bases.ISObjectData field, and
 * ISObjectDataModule, which adds only a constructor passing the core module to BaseModule.
 */
using System.Data.SqlClient;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Catalogue;
using Quaretix.ValleTra.MicroCore.Users;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore
{
    /// <summary>
    /// Dodatecna informace ISObjectu k regenaraci Cache.
    /// </summary>
    public class GenISObjectData : BaseData
    {
        public Bases.ISObjectData ISObjectData;
    }

    public class ISObjectDataModule : BaseModule
	{
		#region constructor
        public ISObjectDataModule(MicroCoreModule inMicroCoreModule)
			: base(inMicroCoreModule)
		{
		}
		#endregion

	}
}
