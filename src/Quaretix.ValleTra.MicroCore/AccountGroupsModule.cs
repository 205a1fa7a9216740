/*
 * Module built over a MicroCoreModule through BaseModule, and releasing its submodules does
 * nothing.
 */
namespace Quaretix.ValleTra.MicroCore
{
	public class AccountGroupsModule:BaseModule
	{
		public AccountGroupsModule(MicroCoreModule inMicroCoreModule)
			: base(inMicroCoreModule)
		{
		}

		public void ReleaseSubModuls() {
			return;
		}
		
	}

}
