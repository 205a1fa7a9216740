/*
 * Declares four module classes whose only member is a constructor that passes the MicroCoreModule
 * to BaseModule, and one attributes class that adds nothing to ISObjectBaseAttributes.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Levels
{
	// The level modules that LevelsModule hands out; nothing calls a member of them yet.
	public class LevelModule : BaseModule
	{
		public LevelModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class LevelBasicRequestsModule : BaseModule
	{
		public LevelBasicRequestsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class LevelPropertyRefinementModule : BaseModule
	{
		public LevelPropertyRefinementModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class LevelRequestsModule : BaseModule
	{
		public LevelRequestsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	/// <summary>
	/// Has no members of its own, so a level carries only what ISObjectBaseAttributes provides.
	/// </summary>
	public class LevelAttributes : ISObjectBaseAttributes
	{
	}
}
