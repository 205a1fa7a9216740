/*
 * Holds query results as a list of BaseData rows plus a map from column name to cell position, and
 * persists them in two ways. GetObjectData and the SerializationInfo constructor store every cell
 * under a "Value_row_col" name, and the column map as two semicolon-joined strings. SaveToStream
 * writes a binary layout and puts each row's start offset into a separate index stream.
 * DataList(Stream) reads the whole layout back, and the four-argument constructor uses the index
 * to read one range of rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using System.Text;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore
{
    /// <summary>
    /// Small summary of a list, holding only its row count and load time, returned by
    /// SavePartDataToMemory.
    /// </summary>
    public class DataListCachePartData
    {
        public DataListCachePartData(int count, DateTime dataLoadedFromDBTime)
        {
            Count = count;
            DataLoadedFromDBTime = dataLoadedFromDBTime;
        }
        public int Count { get; private set; }
        public DateTime DataLoadedFromDBTime { get; private set; }
    }

    [Serializable]
    public class DataList : ArrayList, IDiscCacheItemEx
    {
        
        /// <summary>
        /// Maps a column name to its cell position in every row. The binary format writes this map
        /// before the rows, and readers rebuild it before reading any row.
        /// </summary>
        private Dictionary<string, int> _ColumnMapping = new Dictionary<string, int>();
        private bool _ReadAll = false;
        private int _MaxLevel;

        public int MaxLevel
        {
            get { return _MaxLevel; }
            set { _MaxLevel = value; }
        }

        /// <summary>
        /// Starts at -1 and is written by neither serialization path, so any restored list has -1
        /// again.
        /// </summary>
        public int IDLanguage = -1;
        public Dictionary<string, int> ColumnMapping
        {
            get { return _ColumnMapping; }
            set { _ColumnMapping = value; }
        }
        public bool ReadAll
        {
            get { return _ReadAll; }
            set { _ReadAll = value; }
        }

        public string UsedQuery { get; set; }

        public DateTime DataLoadedFromDBTime { get; set; }

        //volat pri cisteni cache !!!
        public override void Clear()
        {
            // Also resets the column map and ReadAll, which ArrayList.Clear would not touch.
            // MaxLevel, UsedQuery, IDLanguage and the load time are kept. A new dictionary is
            // assigned, so anyone holding the old map keeps its entries.
            base.Clear();
            _ColumnMapping = new Dictionary<string, int>();
            _ReadAll = false;
        }

        #region constructor

        public DataList()
        {
        }

        #endregion

        #region SERIALIZATION
        /// <summary>
        /// Rebuilds a list from the values GetObjectData stored. It first adds Count null slots so
        /// rows can be set by index, then pairs the two split strings into ColumnMapping. For
        /// example, "id;name;" with "0;1;" gives id→0 and name→1.
        /// </summary>
        public DataList(SerializationInfo info, StreamingContext ctxt)
        {
            Int32 tmpCount = (Int32)info.GetValue("Count", typeof(Int32));
            bool tmpReadAll = (Boolean)info.GetValue("ReadAll", typeof(Boolean));
            _ReadAll = tmpReadAll;
            UsedQuery = (String)info.GetValue("UsedQuery", typeof(String));
            _MaxLevel = info.GetInt32("MaxLevel");
            DataLoadedFromDBTime = info.GetDateTime("DataLoadedFromDBTime");
            AddRange(new BaseData[tmpCount]);

            String tmpKeys = (System.String)info.GetValue("ColumnMapping", typeof(System.String));
            String tmpValues = (System.String)info.GetValue("ColumnMappingValues", typeof(System.String));

            char[] tmpSep = new char[] { ';' };
            // RemoveEmptyEntries drops the empty piece after the trailing ';' that follows every
            // key and value.
            String[] keysSplitted = tmpKeys.Split(tmpSep, StringSplitOptions.RemoveEmptyEntries);
            String[] valuesSplitted = tmpValues.Split(tmpSep, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < keysSplitted.Length; i++)
            {
                ColumnMapping.Add(keysSplitted[i], Convert.ToInt32(valuesSplitted[i]));
            }

            // Every row gets one cell per mapped column. A missing "Value_r_c" name makes GetValue
            // throw, and the empty catch leaves that cell null. So a row that was saved as null
            // comes back as a BaseData with all cells null, not as a null slot.
            for (Int32 tmpRows = 0; tmpRows < this.Count; tmpRows++)
            {
                BaseData tmpRowData = new BaseData(ColumnMapping.Count);
                for (Int32 tmpCols = 0; tmpCols < ColumnMapping.Count; tmpCols++)
                {
                    tmpRowData.Data.Add(null);
                    try
                    {
                        Object tmpValue = info.GetValue("Value_" + tmpRows.ToString() + "_" + tmpCols.ToString(), typeof(Object));
                        if (tmpValue != null)
                            tmpRowData.Data[tmpCols] = tmpValue;
                    }
                    catch (Exception)
                    {
                    }
                }
                this[tmpRows] = tmpRowData;
            }
        }

        /// <summary>
        /// Writes the header values, then each non-null row's cells under names such as "Value_2_0"
        /// for row 2, column 0. Null rows write nothing. The column map goes last, with ';' after
        /// every key and every value.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ReadAll", _ReadAll);
            info.AddValue("Count", this.Count);
            info.AddValue("UsedQuery", this.UsedQuery);
            info.AddValue("MaxLevel", _MaxLevel);
            info.AddValue("DataLoadedFromDBTime", DataLoadedFromDBTime);

            for (Int32 tmpRows = 0; tmpRows < this.Count; tmpRows++)
            {
                if (this[tmpRows] != null)
                {
                    BaseData tmpRow = (BaseData)this[tmpRows];
                    for (Int32 tmpCols = 0; tmpCols < tmpRow.Data.Count; tmpCols++)
                    {
                        info.AddValue("Value_" + tmpRows.ToString() + "_" + tmpCols.ToString(), tmpRow.Data[tmpCols]);
                    }
                }
            }

            StringBuilder keyList = new StringBuilder();
            StringBuilder valuesList = new StringBuilder();
            foreach (string k in ColumnMapping.Keys)
            {
                keyList.Append(k + ";");
                valuesList.Append(ColumnMapping[k] + ";");
            }

            info.AddValue("ColumnMapping", keyList.ToString());
            info.AddValue("ColumnMappingValues", valuesList.ToString());
        }
        #endregion

        #region DISC_CACHE_SERIALIZATION using streams

        /// <summary>
        /// Writes the layout the stream constructors read: ReadAll, MaxLevel, UsedQuery, load-time
        /// ticks, row count, a mapping flag and the filtered column map, then one entry per row. A
        /// null UsedQuery is written as empty and also stored back into the property. The out
        /// values describe the last run of consecutive non-null rows.
        /// </summary>
        public void SaveToStream(Stream stream, Stream indexStream, out int startIndex, out int countIndexes)
        {
            startIndex = -1;
            countIndexes = 0;

            if (stream == null)
                throw new Exception("Stream instance is null!");

            BinaryWriter wr = new BinaryWriter(stream);
            BinaryWriter wrIndex = new BinaryWriter(indexStream);

            wr.Write(_ReadAll);
            wr.Write(_MaxLevel);
            if (UsedQuery == null)
                UsedQuery = string.Empty;
            wr.Write(UsedQuery);

            wr.Write(DataLoadedFromDBTime.Ticks);

            wr.Write(this.Count);
            bool hasMapping = (ColumnMapping.Count > 0); //pokud se nepregenerovavala schema, pak neukladam tyto informace zadnou
            // Readers read the map and the rows only when this flag is true. With an empty
            // ColumnMapping they stop after the flag and return Count null slots, even though the
            // map count and the rows are still written.
            wr.Write(hasMapping);
            // CONSTRAINT_ columns are left out. A map holding only constraint columns writes a
            // count of 0 while the flag stays true.
            Dictionary<string, int> mapComplete = GetColumnMappingConstraintFree(ColumnMapping);
            wr.Write(mapComplete.Count);

            foreach (string Key in mapComplete.Keys)
            {
                wr.Write(Key);
                wr.Write(mapComplete[Key]);
            }

            bool inBlock = false;

            for (int i = 0; i < Count; i++)
            {
                // Appends the row's start position as an Int32, so row i's offset sits at byte i*4
                // of the index stream. These are absolute positions in the data stream as it was
                // during this save.
                wrIndex.Write((int)stream.Position);
                //zapsat vsechny radky data dat ... pokud jsou "misto"
                if (this[i] != null)
                {
                    // A null row ends the current run and the next non-null row starts a new one.
                    // For rows [A, null, B, C], startIndex ends as 2 and countIndexes as 2. If
                    // every row is null, they stay -1 and 0.
                    if (inBlock == false)
                    {
                        inBlock = true;
                        startIndex = i;
                        countIndexes = 0;
                    }
                    countIndexes++;
                    wr.Write(true); //indikace nenulovosti radku 
                    BaseData row = (BaseData)this[i];
                    WriteDataRow(wr, row);
                }
                else
                {
                    inBlock = false;
                    wr.Write(false); //indikace nenulovosti radku 
                }
            }

            //ulozit caly DATALIST jako zakladni blok a nedelit ho !
            if (startIndex == 0 && countIndexes == this.Count)
            {
                // This applies only when every row was non-null, giving one run from 0 that covers
                // Count. An empty list never reaches here and keeps -1 and 0.
                startIndex = -1;
                countIndexes = -1;
            }
        }

        /// <summary>
        /// Writes the cell count, then a one-byte tag and a payload per cell, then the list's load
        /// time as the row's own time. Tags must match ReadDataRow. Null and any type without a
        /// case, such as DBNull, Char or SByte, are written as tag 0 with no payload and read back
        /// as DBNull.Value. For example, an Int32 cell holding 5 writes byte 7 followed by four
        /// bytes.
        /// </summary>
        private void WriteDataRow(BinaryWriter wr, BaseData data)
        {
            wr.Write(data.Data.Count);
            for (Int32 y = 0; y < data.Data.Count; y++)
            {
                Object obj = data.Data[y];
                Type valType = (obj == null) ? null : obj.GetType();
                // Type.GetTypeCode(null) returns TypeCode.Empty, so a null cell takes the first
                // case.
                TypeCode tc = Type.GetTypeCode(valType);
                switch (tc)
                {
                    case TypeCode.Empty:
                        {
                            wr.Write((byte)0); //DBNULL TypeCode.Empty
                            break;
                        }
                    case TypeCode.String:
                        {
                            wr.Write((byte)1); //String
                            wr.Write((String)obj);
                            break;
                        }
                    case TypeCode.Boolean:
                        {
                            wr.Write((byte)2); //Boolean
                            wr.Write((bool)obj);
                            break;
                        }
                    case TypeCode.Byte:
                        {
                            wr.Write((byte)3); //Byte
                            wr.Write((byte)obj);
                            break;
                        }
                    case TypeCode.Decimal:
                        {
                            wr.Write((byte)4); //Decimal
                            wr.Write((decimal)obj);
                            break;
                        }
                    case TypeCode.Double:
                        {
                            wr.Write((byte)5); //Double
                            wr.Write((double)obj);
                            break;
                        }
                    case TypeCode.Int16:
                        {
                            wr.Write((byte)6); //Int16
                            wr.Write((Int16)obj);
                            break;
                        }
                    case TypeCode.Int32:
                        {
                            wr.Write((byte)7); //Int32
                            wr.Write((Int32)obj);
                            break;
                        }
                    case TypeCode.Int64:
                        {
                            wr.Write((byte)8); //Int64
                            wr.Write((Int64)obj);
                            break;
                        }
                    case TypeCode.Single:
                        {
                            wr.Write((byte)9); //Single
                            wr.Write((float)obj);
                            break;
                        }
                    case TypeCode.UInt16:
                        {
                            wr.Write((byte)10); //UInt16
                            wr.Write(Convert.ToUInt16(obj));
                            break;
                        }
                    case TypeCode.UInt32:
                        {
                            wr.Write((byte)11); //UInt32
                            wr.Write(Convert.ToUInt32(obj));
                            break;
                        }
                    case TypeCode.UInt64:
                        {
                            wr.Write((byte)12); //UInt64
                            wr.Write(Convert.ToUInt64(obj));
                            break;
                        }
                    case TypeCode.DateTime:
                        {
                            wr.Write((byte)13); //DateTime
                            // Only the ticks are kept, so the DateTimeKind is lost and values read
                            // back as Unspecified.
                            wr.Write(((DateTime)obj).Ticks);
                            break;
                        }

                    default: //other TypeCodes (like object) will be unsupported
                        {
                            wr.Write((byte)0); //DBNULL TypeCode.Empty
                            break;
                        }
                }
            }
            // Every row is stamped with the list time at save. On read, the earliest stamp is kept
            // as the list time.
            wr.Write(DataLoadedFromDBTime.Ticks);
        }

        /// <summary>
        /// Vraci seznam mapovani, ktera nepatri ke konstraintum (jsou indertanimi kolonami a nema smsyl je serializovat v data listu)
        /// </summary>
        /// <param name="ColMappings"></param>
        /// <returns></returns>
        private Dictionary<string, int> GetColumnMappingConstraintFree(Dictionary<string, int> ColMappings)
        {
            // Returns a new dictionary and leaves ColumnMapping unchanged. StartsWith(string)
            // compares by the current culture and is case-sensitive.
            Dictionary<string, int> mapCompleteToSerialize = new Dictionary<string, int>();
            //iterace pres prvky, ktere jsou skutecne data (konstrainty musim vyhodit, nepatri tam a take se nedaji ozdravovat!)
            foreach (KeyValuePair<string, int> pair in ColMappings)
            {
                if (pair.Key.StartsWith("CONSTRAINT_")== false)
                    mapCompleteToSerialize.Add(pair.Key, pair.Value);
            }
            return mapCompleteToSerialize;
        }

        /// <summary>
        /// Reads the layout written by SaveToStream from the stream's current position, in the same
        /// field order. All Count slots start as null and only rows flagged non-null are filled.
        /// Rows are read one after another, so no index stream is needed.
        /// </summary>
        public DataList(Stream stream)
        {
            if (stream == null)
                throw new Exception("Stream instance is null!");

            bool hasMapping;
            BinaryReader rd = new BinaryReader(stream);
            _ReadAll = rd.ReadBoolean();
            _MaxLevel = rd.ReadInt32();
            UsedQuery = rd.ReadString();
            DataLoadedFromDBTime = new DateTime(rd.ReadInt64());

            Int32 tmpCount = rd.ReadInt32();
            AddRange(new BaseData[tmpCount]);

            hasMapping = rd.ReadBoolean();
            if (hasMapping)
            {
                Int32 tmpColMapCapacity = rd.ReadInt32();
                for (Int32 t = 0; t < tmpColMapCapacity; t++)
                    ColumnMapping.Add(rd.ReadString(), rd.ReadInt32());

                for (Int32 tmpRows = 0; tmpRows < this.Count; tmpRows++)
                {
                    bool notNull = rd.ReadBoolean();
                    BaseData row = null;
                    try
                    {
                        if (notNull)
                        {
                            row = ReadDataRow(rd); //vraci radek
                        }
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                    if (notNull)
                        this[tmpRows] = row;
                    //else nechavam NULL
                }
            }
        }

        /// <summary>
        /// Reverses WriteDataRow. An unknown tag leaves the cell null and consumes no payload, so
        /// every byte after it would be read out of place. After the cells it reads the row's time
        /// and lowers DataLoadedFromDBTime when that time is earlier and not MinValue; for example,
        /// a list at 10:00 and a row stamped 09:30 make the list 09:30.
        /// </summary>
        private BaseData ReadDataRow(BinaryReader rd)
        {
            Int32 valuesCount = rd.ReadInt32();
            BaseData retData = new BaseData(valuesCount);
            for (Int32 y = 0; y < valuesCount; y++)
            {
                retData.Data.Add(null);
                byte tmpTypeCode = rd.ReadByte();
                switch (tmpTypeCode)
                {
                    case 0:
                        {
                            retData.Data[y] = DBNull.Value;
                            break;
                        }
                    case 1:
                        {
                            retData.Data[y] = rd.ReadString();
                            break;
                        }
                    case 2:
                        {
                            retData.Data[y] = rd.ReadBoolean();
                            break;
                        }
                    case 3:
                        {
                            retData.Data[y] = rd.ReadByte();
                            break;
                        }
                    case 4:
                        {
                            retData.Data[y] = rd.ReadDecimal();
                            break;
                        }
                    case 5:
                        {
                            retData.Data[y] = rd.ReadDouble();
                            break;
                        }
                    case 6:
                        {
                            retData.Data[y] = rd.ReadInt16();
                            break;
                        }
                    case 7:
                        {
                            retData.Data[y] = rd.ReadInt32();
                            break;
                        }
                    case 8:
                        {
                            retData.Data[y] = rd.ReadInt64();
                            break;
                        }
                    case 9:
                        {
                            retData.Data[y] = rd.ReadSingle();
                            break;
                        }
                    case 10:
                        {
                            retData.Data[y] = rd.ReadUInt16();
                            break;
                        }
                    case 11:
                        {
                            retData.Data[y] = rd.ReadUInt32();
                            break;
                        }
                    case 12:
                        {
                            retData.Data[y] = rd.ReadUInt64();
                            break;
                        }
                    case 13:
                        {
                            retData.Data[y] = new DateTime(rd.ReadInt64());
                            break;
                        }
                }
            }
            DateTime rowLoadTime = new DateTime(rd.ReadInt64());

            if (rowLoadTime > DateTime.MinValue && rowLoadTime < DataLoadedFromDBTime)
                DataLoadedFromDBTime = rowLoadTime;
            return retData;
        }


        /// <summary>
        /// Returns true only when the list holds no rows.
        /// </summary>
        public bool SaveToMemoryAllowed()
        {
            bool ret = (this.Count == 0);

            return ret;
        }

        /// <summary>
        /// The copy has no rows and an empty column map, and keeps only MaxLevel. ReadAll,
        /// UsedQuery and IDLanguage fall back to their defaults, and the given time becomes its
        /// load time.
        /// </summary>
        public Object CreateEmptyCopy(DateTime dateInserted)
        {
            DataList dataList = new DataList();
            dataList.DataLoadedFromDBTime = dateInserted;
            dataList._MaxLevel = this._MaxLevel;
            return dataList;
        }

        /// <summary>
        /// Reads the header and column map like DataList(Stream), then reads the Int32 at byte
        /// fromIndex*4 of indexStream and moves the data stream to that offset. Both streams must
        /// support seeking, and the data stream must start where it was when SaveToStream ran. Rows
        /// outside the range stay null. For example, count 10, fromIndex 8 and itemsCount 5 read
        /// only rows 8 and 9.
        /// </summary>
        public DataList(Stream stream, Stream indexStream, int fromIndex, int itemsCount)
        {
            if (stream == null)
                throw new Exception("Stream instance is null!");

            
            bool hasMapping;
            BinaryReader rd = new BinaryReader(stream);
            _ReadAll = rd.ReadBoolean();
            _MaxLevel = rd.ReadInt32();
            UsedQuery = rd.ReadString();
            DataLoadedFromDBTime = new DateTime(rd.ReadInt64());

            Int32 tmpCount = rd.ReadInt32();
            AddRange(new BaseData[tmpCount]);

            hasMapping = rd.ReadBoolean();
            if (hasMapping)
            {
                Int32 tmpColMapCapacity = rd.ReadInt32();
                for (Int32 t = 0; t < tmpColMapCapacity; t++)
                    ColumnMapping.Add(rd.ReadString(), rd.ReadInt32());

                BinaryReader rdIndex = new BinaryReader(indexStream);
                indexStream.Position = fromIndex * sizeof(int); //int velikost indexu v GIndexStream
                stream.Position = rdIndex.ReadInt32();

                for (Int32 tmpRows = fromIndex; tmpRows < Math.Min(fromIndex + itemsCount, tmpCount); tmpRows++)
                {
                    bool notNull = rd.ReadBoolean();
                    BaseData row = null;
                    try
                    {
                        if (notNull)
                        {
                            row = ReadDataRow(rd); //vraci radek
                        }
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                    if (notNull)
                        this[tmpRows] = row;
                    //else nechavam NULL
                }
            }
        }


        #endregion

        /// <summary>
        /// Only Count and DataLoadedFromDBTime are carried; the rows, the column map and the other
        /// header values are not.
        /// </summary>
        public Object SavePartDataToMemory()
        {
            return new DataListCachePartData(Count, DataLoadedFromDBTime);
        }
    }
}
