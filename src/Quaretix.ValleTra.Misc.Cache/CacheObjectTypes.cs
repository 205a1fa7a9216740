namespace Quaretix.ValleTra.Misc.Cache
{
	// Kinds of cached objects (the first part of a CacheManager key)
	public static class CacheObjectTypes
	{
		public const string MicroCoreSession = "MicroCoreSession";
		public const string MicroCoreAccount = "MicroCoreAccount";
		public const string MicroCoreFunctionRight = "MicroCoreFunctionRight";
		public const string MicroCoreISObjectRight = "MicroCoreISObjectRight";
	}
}
