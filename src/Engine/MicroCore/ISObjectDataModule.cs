using System.Data.SqlClient;
using System.Web;
using Quaretix.ValleTra.FSCache;
using Quaretix.ValleTra.Misc.Common.Parser;
using Quaretix.ValleTra.ErrorHandling;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Catalogue;
using Quaretix.ValleTra.MicroCore.Users;
using Quaretix.ValleTra.Misc.Common.Utils;
using Quaretix.ValleTra.Misc.Common.Serialization;
using Quaretix.ValleTra.Misc.Cache;
using Quaretix.ValleTra.Logging.LoggingInterface;
using Quaretix.Interfaces.AppLogger;
using Quaretix.ValleTra.Data;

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
