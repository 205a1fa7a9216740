using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.MicroCore.Filters;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.MicroCore.Resources.Contexts;
using Quaretix.ValleTra.MicroCore.Users.Rights;
using Quaretix.ValleTra.MicroCore.Users.Rights.Filters;
using Quaretix.ValleTra.MicroCore.Users.Rights.Resources.Contexts;

namespace Quaretix.ValleTra.MicroCore
{
	internal class RightsHolderDataModule : ISObjectDataModule
	{

		public RightsHolderDataModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}
}
