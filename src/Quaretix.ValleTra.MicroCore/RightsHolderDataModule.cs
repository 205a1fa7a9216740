/*
 * Declares an internal rights-holder data module that adds nothing to ISObjectDataModule beyond
 * passing on the MicroCore instance.
 */
using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.MicroCore.Users.Rights;

namespace Quaretix.ValleTra.MicroCore
{
	internal class RightsHolderDataModule : ISObjectDataModule
	{

		public RightsHolderDataModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}
}
