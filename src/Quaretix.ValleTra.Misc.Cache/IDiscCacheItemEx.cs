namespace Quaretix.ValleTra.Misc.Cache
{
	// A disc cache item that keeps a small summary of itself in memory
	public interface IDiscCacheItemEx : IDiscCacheItem
	{
		object SavePartDataToMemory();
	}
}
