using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;


using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore
{
    /// <summary>
    /// Basic class for loading the database data in cache.
    /// </summary>
    public class ObjectAttributes
    {
        /// <summary>
        /// The dataset this node holds. It stays null after the parameterless constructor until
        /// LoadFromStream fills it.
        /// </summary>
        BaseAttributes _thisAttrs;

        /// <summary>
        /// Dictionary of all the children data. If this object has no children (its just the dataset saved in this object attributes), than the dictionary is not used.
        /// </summary>
        public Dictionary<string, ObjectAttributes> children;

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectAttributes()
        {
            // Every constructor creates the dictionary, including the implicit base() call from
            // ObjectAttributesList, so Add and LoadFromStream never need a null check.
            children = new Dictionary<string, ObjectAttributes>();
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="thisAttrs">The holded dataset</param>
        public ObjectAttributes(BaseAttributes thisAttrs)
            : this()
        {
            _thisAttrs = thisAttrs;
        }

        /// <summary>
        /// Basic dataset
        /// </summary>
        public BaseAttributes Attributes
        {
            get { return _thisAttrs; }
        }

        /// <summary>
        /// Adds the child attributes
        /// </summary>
        /// <param name="key">Dictionary key</param>
        /// <param name="child">Concrete child</param>
        public void Add(string key, ObjectAttributes child)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key and ArgumentNullException
            // on a null key.
            children.Add(key, child);
        }

        /// <summary>
        /// Saves the received data to given stream.
        /// </summary>
        /// <param name="stream"></param>
        public virtual void SaveToCache(Stream stream)
        {
            // Record layout: the BinaryFormatter graph of _thisAttrs, then an Int32 child count,
            // then for each child its length-prefixed key, a list flag and the child's own record.
            // LoadFromStream reads in exactly this order, so any change must be made on both
            // sides. The writer is not disposed because that would close the caller's stream.
            BinaryWriter writer = new BinaryWriter(stream);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, _thisAttrs);

            writer.Write(children.Count);
            foreach (string key in children.Keys)
            {
                writer.Write(key);
                ObjectAttributes child = children[key];
                //write if the child is list (true), or just attributes (false)
                if (child is ObjectAttributesList) writer.Write(true);
                else writer.Write(false);
				
                // For a list child this virtual call writes only the list's items, so that child's
                // own Attributes and children are never stored.
                child.SaveToCache(stream);
            }
        }

        /// <summary>
        /// loads the object attributes from the stream given into this instance
        /// </summary>
        /// <param name="stream">(I) stream from which the data will be read</param>
        public void LoadFromCache(Stream stream)
        {
            // The reader is left undisposed so the caller's stream stays open.
            BinaryReader reader = new BinaryReader(stream);
            LoadFromStream(reader, stream);

        }

        /// <summary>
        /// Virt. method which reads data loaded from stream
        /// </summary>
        /// <param name="reader">(I) Reader initialized with stream</param>
        /// <param name="stream">(I) Just reading stream</param>
        public virtual void LoadFromStream(BinaryReader reader, Stream stream)
        {

            BinaryFormatter formatter = new BinaryFormatter();
            // The binder rejects every type in the stream that is neither a BaseAttributes nor a
            // value type, and a rejection aborts the whole load.
            formatter.Binder = new AttributesBinder();
            // "as" gives null instead of throwing when the root object is an allowed value type
            // rather than a BaseAttributes.
            _thisAttrs = formatter.Deserialize(stream) as BaseAttributes;

            // The formatter and the reader share the stream position, so the count is read right
            // after the formatter's graph.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                //read if the object is the list (true), or just attributes (false)
                bool isList = reader.ReadBoolean();

                ObjectAttributes child;

                // The flag must be read before the child, because it decides which override parses
                // the child's record.
                if (!isList)
                    child = new ObjectAttributes();
                else
                    child = new ObjectAttributesList();

                child.LoadFromStream(reader, stream);
                // Children are appended, so loading into a non-empty instance throws on a repeated
                // key. Load into a fresh instance.
                children.Add(key, child);
            }
        }
    }

    /// <summary>
    /// Lets the formatter create only attributes classes and value types, so a cache file can hold nothing else
    /// </summary>
    class AttributesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // An assembly-qualified name that does not resolve gives null and is rejected along
            // with disallowed types.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !(typeof(BaseAttributes).IsAssignableFrom(type) || type.IsValueType))
                throw new SerializationException("Type not allowed in a cache file: " + typeName);
            return type;
        }
    }

    /// <summary>
    /// Specialised ObjectAttributes from class for several lists of attributes which contains SQL data
    /// </summary>
    /// <remarks>
    /// Use when data table temporarily does not need to be read directly from database
    /// </remarks>    
    public class ObjectAttributesList : ObjectAttributes, IDiscCacheItem
    {
        /// <summary>
        /// The list may hold null entries; they are stored as a false flag with no record after it.
        /// </summary>
        List<ObjectAttributes> _items = new List<ObjectAttributes>();

        public ObjectAttributesList()
        {

        }

        

        /// <summary>
        /// Constructor - for read from stream
        /// </summary>
        /// <param name="stream">(I) readable strem</param>
        public ObjectAttributesList(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            LoadFromStream(reader, stream);
        }

        /// <summary>
        /// Paged read. The index stream holds one Int32 per item: the absolute offset of that
        /// item's flag as written by SaveToStream. The stream must be positioned at the list header
        /// and hold the same bytes the offsets were taken from.
        /// </summary>
        public ObjectAttributesList(Stream stream, Stream indexStream, int fromIndex, int itemsCount)
        {
            BinaryReader reader = new BinaryReader(stream);
            // lenght is the full stored count and clamps the range: with lenght 10, fromIndex 8
            // and itemsCount 5, only items 8 and 9 are read, and Count ends at 10.
            int lenght = reader.ReadInt32();
            ReadAll = reader.ReadBoolean();
            BinaryReader IndexReader = new BinaryReader(indexStream);

            //gets first index - 4 is integer size
            indexStream.Position = fromIndex * 4;
            // Example: fromIndex 3 reads the index at byte 12, which gives the offset of item 3.
            stream.Position = IndexReader.ReadInt32();

            //fills out the fist part of list with null, so indexing remains the same
            for (int i = 0; i < fromIndex;i++)
            {
                // Padding keeps this[i] equal to index i of the full list. Padded entries are
                // null, just like stored nulls.
                Add(null);
            }

            //calculate last index
            for (int i = fromIndex; i < Math.Min(fromIndex + itemsCount, lenght); i++)
            {
                // Items are rebuilt as plain ObjectAttributes, so only plain items round-trip.
                bool notNull = reader.ReadBoolean();
                if (notNull)
                {
                    ObjectAttributes t = new ObjectAttributes();
                    t.LoadFromCache(stream);
                    Add(t);
                }
                else Add(null);
            }
        }

        /// <summary>
        /// Writes the SaveToCache layout and, alongside it, one Int32 offset per item into
        /// indexStream. startIndex and countIndexes report the last run of consecutive non-null
        /// items: [A, null, B, C] gives 2 and 2. An empty or all-null list gives -1 and 0.
        /// </summary>
        public void SaveToStream(Stream stream, Stream indexStream,out Int32 startIndex, out Int32 countIndexes)
        {
            startIndex = -1;
            countIndexes = 0;
            BinaryWriter writer = new BinaryWriter(stream);
            BinaryWriter indexWriter = new BinaryWriter(indexStream);

            writer.Write(Count);
            writer.Write(ReadAll);
            bool savingItems = false; 
            for (int i = 0; i < Count; i++)
            {
                if (indexWriter != null)
                    indexWriter.Write((int) stream.Position);

                bool notNull = (this[i] != null);
                writer.Write(notNull);
                if (notNull)
                {
                    if (!savingItems)
                    {
                        savingItems = true;
                        startIndex = i;
                        countIndexes = 0;
                    }
                    countIndexes++;
                    ObjectAttributes t = this[i];
                    t.SaveToCache(stream);
                }
                else
                {
                    // A null item ends the run. The next non-null item starts a new run and
                    // overwrites startIndex.
                    savingItems = false;
                }
            }

            // -1 and -1 mean every item was stored from index 0 with no gaps.
            if (startIndex == 0 && countIndexes == Count)
            {
                startIndex = -1;
                countIndexes = -1;
            }
        }

        /// <summary>
        /// Saves the received data to given stream.
        /// </summary>
        /// <param name="stream"></param>
        public override void SaveToCache(Stream stream)
        {
            // Only Count, ReadAll and the items are written. The base Attributes, the children and
            // DataLoadedFromDBTime are not, and LoadFromStream below mirrors this layout.
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(Count);
            writer.Write(ReadAll);
            for (int i = 0; i < Count; i++)
            {
                bool notNull = (this[i] != null);
                writer.Write(notNull);
                if (notNull)
                {
                    ObjectAttributes t = this[i];
                    t.SaveToCache(stream);
                }
            }
        }

        /// <summary>
        /// Loads this object from the stream given
        /// </summary>
        /// <param name="reader">(I) reader which will be used for parsing the data</param>
        /// <param name="stream">(I) stream from which the data will be loaded</param>
        public override void LoadFromStream(BinaryReader reader, Stream stream)
        {
            // Items are appended to any already present, so load into a fresh instance.
            int lenght = reader.ReadInt32();
            ReadAll = reader.ReadBoolean();
            for (int i = 0; i < lenght; i++)
            {
                bool notNull = reader.ReadBoolean();
                if (notNull)
                {
                    ObjectAttributes t = new ObjectAttributes();
                    // The item shares this reader and stream, and its record starts right after
                    // its flag.
                    t.LoadFromStream(reader, stream);
                    Add(t);
                }
                else Add(null);
            }
        }

        #region IDiscCacheItem Members
        /// <summary>
        ///  Creats an Empty Copy of this IDiscCacheItem
        /// </summary>
        /// <param name="dateInserted">DateTime when data was loaded from DB</param>
        /// <returns>New Empty Copy of IDiscCacheItem</returns>
        public object CreateEmptyCopy(DateTime dateInserted)
        {
            // The copy has no items and ReadAll false. Its time is the passed dateInserted, not
            // this list's time.
            ObjectAttributesList t = new ObjectAttributesList();
            t.DataLoadedFromDBTime = dateInserted;
            return t;
        }

        /// <summary>
        ///  Determines whether or not this IDiscCacheItem is small enough so that it could be saved
        /// into a memory cache
        /// </summary>
        /// <returns>bool == true if this item could be saved into a memory. bool == false if not</returns>
        public bool SaveToMemoryAllowed()
        {
            //only an empty list is small enough
            return _items.Count == 0;
        }

        /// <summary>
        /// DateTime when the item was loaded from the database
        /// </summary>
        public DateTime DataLoadedFromDBTime
        {
            // Not part of either stream format, so a list read back has DateTime.MinValue here.
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Adds new item to the list of attributes
        /// </summary>
        /// <param name="item">(I) Added attributes</param>
        public void Add(ObjectAttributes item)
        {
            // Null is accepted and is saved as a false flag.
            _items.Add(item);
        }

        /// <summary>
        /// Total count of items in the list
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

   

        /// <summary>
        /// Returns one of the items in list
        /// </summary>
        /// <param name="index">(I) index of requested item</param>
        /// <returns></returns>
        public ObjectAttributes this[int index]
        {
            // Throws ArgumentOutOfRangeException outside 0 to Count - 1. After a paged read the
            // padded indexes return null.
            get { return _items[index]; }
        }

        /// <summary>
        /// Saved in the header of both formats, right after the count.
        /// </summary>
        public bool ReadAll
        { 
            get; set; 
        }
    }

}
