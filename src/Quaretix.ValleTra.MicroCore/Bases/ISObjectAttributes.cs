/*
 * Holds one stored object record as public fields, and ISObjectData wraps one such record for
 * passing between modules. GetPrimaryKey and SetPrimaryKey map the base class's primary key onto
 * IDISObject. Most id fields start at DBEngine.INT_NULL_VALUE and ServerUpdating at
 * DATETIME_NULL_VALUE, so "not set yet" is a sentinel rather than zero. Each new instance also
 * gets its own ExternalID.
 */
using System;
using System.Data.SqlClient;

namespace Quaretix.ValleTra.MicroCore.Bases
{
	[Serializable]
	public class ISObjectAttributes : BaseAttributes
	{
		/// <summary>
		/// These four fields have no initialiser, so they start at 0 and DateTime.MinValue rather
		/// than at the DBEngine null sentinels used below.
		/// </summary>
		public int IDISObjectType;
		public DateTime CreatedOn;
		public DateTime ChangedOn;
		public int ChangedBy;

		public override int GetPrimaryKey()
		{
			return IDISObject;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDISObject = Value;
		}

		public int IDISObject = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDCommHolder = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDDocumentHolder = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public Int64 IDLogHolder = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		/// <summary>
		/// This holder id is nullable and starts as null, unlike the other holder ids, which use
		/// the integer sentinel.
		/// </summary>
		public Int64? IDStateHolder = null;
		public string TextID = String.Empty;
		public int IDNest = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int IDAccount = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public bool IsDeleted = false;
		public bool BuiltIn = false;
		/// <summary>
		/// The "N" format yields 32 hex digits with no hyphens, so every new instance gets a
		/// distinct id until a database read overwrites it.
		/// </summary>
		public string ExternalID = System.Guid.NewGuid().ToString("N");
		public int VersionID = 1;
		public int ServerVersionID = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public int ServerPrimaryKey = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public DateTime ServerUpdating = Quaretix.ValleTra.DatabaseLayer.DBEngine.DATETIME_NULL_VALUE;
		public int ChangedByNest = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;

		public bool ExchangeDisabled = false;
		public bool IsDraft = false;
		public int IDRefObject = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
		public bool HasUserModifications = false;

		public bool IsAutocreated = false;
        public int ProtectionLevel = Quaretix.ValleTra.DatabaseLayer.DBEngine.INT_NULL_VALUE;
        public string ProtectionOptions = String.Empty;


		public ISObjectAttributes()
		{
		}
	}

	public class ISObjectData : BaseData
	{
		public ISObjectAttributes ISObject;

		public ISObjectData()
		{
		}

		/// <summary>
		/// Passing false leaves ISObject null, the same as the parameterless constructor, so
		/// callers must assign it before use.
		/// </summary>
		public ISObjectData(bool AsEmpty)
		{
			if (AsEmpty)
			{
				ISObject = new ISObjectAttributes();
			}
		}
	}
}
