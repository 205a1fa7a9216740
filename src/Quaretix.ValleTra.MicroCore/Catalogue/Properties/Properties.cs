/*
 * Declares four module classes whose only member is a constructor handing the MicroCoreModule to
 * BaseModule, and two attributes classes that add nothing to ISObjectBaseAttributes.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Properties
{
	// The property modules that PropertiesModule hands out; nothing calls a member of them yet.
	public class PropertyBaseModule : BaseModule
	{
		public PropertyBaseModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class PropertyBasicRequestsModule : BaseModule
	{
		public PropertyBasicRequestsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class PropertyGroupModule : BaseModule
	{
		public PropertyGroupModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	public class PropertyTextValueModule : BaseModule
	{
		public PropertyTextValueModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	/// <summary>
	/// Has no members, so property bases and property groups carry only the attributes their shared
	/// base provides.
	/// </summary>
	public class PropertyBaseAttributes : ISObjectBaseAttributes
	{
	}

	public class PropertyGroupAttributes : ISObjectBaseAttributes
	{
	}
}
