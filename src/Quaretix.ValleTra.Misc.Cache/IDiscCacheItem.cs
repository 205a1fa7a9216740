using System;
using System.IO;

namespace Quaretix.ValleTra.Misc.Cache
{
	// An item a disc cache can write to a data stream plus an index stream (one int offset per row)
	// and read back through the item's constructors (Stream) and (Stream, Stream indexStream, int fromIndex, int itemsCount).
	public interface IDiscCacheItem
	{
		// startIndex/countIndexes: the last run of rows written in full, -1/-1 when the whole item is one block
		void SaveToStream(Stream stream, Stream indexStream, out int startIndex, out int countIndexes);

		object CreateEmptyCopy(DateTime dateInserted);

		// true when the item is small enough to be kept in memory instead
		bool SaveToMemoryAllowed();

		DateTime DataLoadedFromDBTime { get; set; }
	}
}
