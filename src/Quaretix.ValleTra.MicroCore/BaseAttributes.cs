/*
 * Defines the attribute base types for stored objects, and BaseData, which pairs one attributes
 * object with its ObjectData. The primary-key accessors throw unless a subclass overrides them.
 * GetLongPrimaryKey falls back to the int key when the object does not report a long key.
 */
using System;

namespace Quaretix.ValleTra.MicroCore
{
	[Serializable]
	public class BaseAttributes
	{
		// The value that marks an unset number; stored as NULL (see BaseModule.SetSqlValue)
		public const int NULL_VALUE = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;

		public virtual bool IsLongPrimaryKey { get { return false; } }

		public virtual int GetPrimaryKey()
		{
			throw new Exception("PrimaryKey not implemented");
		}

		public virtual long GetLongPrimaryKey()
		{
			// A subclass whose IsLongPrimaryKey is true must override this method or the call
			// throws; otherwise the int key is widened to long.
			if (IsLongPrimaryKey) throw new Exception("LongPrimaryKey is not implemented");
			return GetPrimaryKey();
		}

		public virtual void SetPrimaryKey(int Value)
		{
			throw new Exception("PrimaryKey not implemented");
		}

		public virtual void SetPrimaryKey(long Value)
		{
			throw new Exception("PrimaryKey not implemented");
		}
	}

	[Serializable]
	public class ISObjectBaseAttributes : BaseAttributes
	{
		public int IDISObject;
	}

	public abstract class ISObjectBaseWithSettingAttributes : ISObjectBaseAttributes
	{
		public int IDSettingHolder = int.MinValue;
	};

	public abstract class LangISObjectBaseAttributes : ISObjectBaseAttributes
	{
		public int IDLanguageDependant = int.MinValue;
	}

	public abstract class LangISObjectBaseWithSettingAttributes : LangISObjectBaseAttributes
	{
		public int IDSettingHolder = int.MinValue;
	};



	public class BaseData
	{
		public BaseAttributes Attributes;

		public ObjectData Data;
		public bool IsChangeObject = true;
		/// <summary>
		/// Defaults to -1, unlike the int.MinValue defaults used for attribute IDs.
		/// </summary>
		public int IDLanguage = -1;


		public BaseData() : this(0)
		{
		}

		public BaseData(int Capacity)
		{
			Data = new ObjectData(Capacity);
		}
	
	}
}
