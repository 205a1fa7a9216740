/*
 * Defines the account record and its data container, and a module that reads and writes account
 * rows through stored procedures. Each reader fills a SqlParameter array and runs a procedure
 * through the core's database engine. It fills the caller's BaseData from the first row with
 * AssignObjectSQLData and, only when that returns FINISHED, builds a column mapping under the
 * lower-cased procedure name. Exceptions are written to the core's error log and become
 * SQL_QUERY_ERROR instead of propagating, and readers are closed in finally blocks. Cached account
 * data lives for twenty minutes per key, and two further attribute classes describe account groups
 * and the rows linking accounts to them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.MicroCore.Users.Rights;
using Quaretix.ValleTra.MicroCore.Users.Subjects;

using Quaretix.ValleTra.Misc;
using Quaretix.ValleTra.Misc.Cache;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.DatabaseLayer;

namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
	#region AccountAttributes

	/// <summary>
	/// Flat field set for one account row; the base key methods read and write IDAccount. Integer
	/// keys start at Int32.MinValue and most dates at DBEngine.DATETIME_NULL_VALUE until data is
	/// assigned.
	/// </summary>
	public class AccountAttributes : ISObjectBaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDAccount;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDAccount = Value;
		}

		public int IDAccount = Int32.MinValue;                          /// unique key
		public string Username = String.Empty;
		public string Password = String.Empty;
		public DateTime PasswordChanged = DBEngine.DATETIME_NULL_VALUE;
		public DateTime PasswordValidTo = DBEngine.DATETIME_NULL_VALUE;
		public bool PasswordIsGenerated = false;
		public int LoginAttempts = 0;
		public bool Disabled = false;                                   /// status specifier
		public DateTime LastAccess = DBEngine.DATETIME_NULL_VALUE;
		public string Note = String.Empty;
		public bool PublicDeliveryAddress = false;                      /// will be obsolete
		public bool SendNews = false;                                   /// boolean marketing campaign specifier
		public bool TaxPaperNeeded = false;                             /// boolean marketing specifier
		public int IDRightsHolder = Int32.MinValue;                     /// key referencing the rights holder
		public int IDPriceList = Int32.MinValue;                        /// key referencing the ... time that property will be transfered to particular rights holder
		public int IDSubject = Int32.MinValue;                          /// key referencing the subject profile
		public int IDRole = Int32.MinValue;                             /// key referencing role
		public int IDParentAccount = Int32.MinValue;                    /// key referencing parent account implementaion obsolete    
		public int IDLanguage = Int32.MinValue;                         /// key referencing language dependant part - should be substituted by language texts
		public int IDPaymentMethod = Int32.MinValue;                    /// key referencing payment method
		public int IDDeliveryMethod = Int32.MinValue;                   /// key referencing delivery method
		public int IDCurrency = Int32.MinValue;                         /// key referencing preferred currency implementation obsolete
		public bool IsDealer = false;                                   /// marketing specifier

		public int ProviderID = 0;                                      /// this field holds the identifier of account provider
		public string ProviderName = string.Empty;                      /// this field stores the name of authentication provider which stores foreign accounts
		public string InternalNote = string.Empty;                      /// some log information

		/// <summary>
		/// Unlike the other dates this defaults to the local clock when the instance is
		/// constructed, so a fresh object carries its creation time rather than the null date
		/// value.
		/// </summary>
		public DateTime RegistrationDate = DateTime.Now;                /// date when account was registered in our system
		/// <summary>
		/// A double initialised from Int32.MinValue, so the default is -2147483648.0, the same
		/// marker value the integer keys use.
		/// </summary>
		public double RateForPointsGain = Int32.MinValue;               /// used for recalculating points according to global rules
		public string RegistrationDomain = String.Empty;                /// on which domain account was registered
		public string RegistrationIPAddress = String.Empty;             /// IP adress of computer wher account was registered

		/// <summary>
		/// Int16 flag rather than bool, so it holds a numeric value; the default is 0.
		/// </summary>
		public Int16 PointsAccountDisabled = 0;                         /// disables accounting in points

		public string Text1 = string.Empty;                             /// several helper text fields
		public string Text2 = string.Empty;
		public string Text3 = string.Empty;
		public string Text4 = string.Empty;
		public string Text5 = string.Empty;

		/// <summary>
		/// The helper numbers share the -2147483648.0 default with RateForPointsGain, while the
		/// helper dates default to the null date and the helper booleans to false.
		/// </summary>
		public double Number1 = Int32.MinValue;                         /// several helper number fields
		public double Number2 = Int32.MinValue;
		public double Number3 = Int32.MinValue;

		public DateTime Date1 = DBEngine.DATETIME_NULL_VALUE;           /// several helper date fields
		public DateTime Date2 = DBEngine.DATETIME_NULL_VALUE;
		public DateTime Date3 = DBEngine.DATETIME_NULL_VALUE;

		public bool Sign1 = false;                                      /// several helper boolean fields
		public bool Sign2 = false;
		public bool Sign3 = false;

		public int IDPersonalDataHolder = Int32.MinValue;
		public int IDAuxPersonalDataHolder = Int32.MinValue;
	}

	#endregion AccountAttributes
	#region AccountData
	/// <summary>
	/// Pairs AccountAttributes with the ISObjectData and RightsHolderData members inherited from
	/// GenRightsHolderData.
	/// </summary>
	public class AccountData : GenRightsHolderData
	{
		public AccountAttributes Account = null;

		/// <summary>
		/// Leaves Account and the inherited parts as the base constructor sets them; Account stays
		/// null.
		/// </summary>
		public AccountData() { }

		/// <summary>
		/// Constructor which could be either assigning members by null or empty objects.
		/// </summary>
		/// <param name="AsEmpty">true for empty objects otherwise false</param>
		public AccountData(bool AsEmpty) : base()
		{
			//member of base isn't set to null ! set it to an empty attributes
			if (AsEmpty)
			{
				// With AsEmpty true all three parts get fresh empty instances, so callers can set
				// fields without null checks; with false Account stays null.
				Account = new AccountAttributes();
				this.ISObjectData = new Quaretix.ValleTra.MicroCore.Bases.ISObjectData(true);
				this.RightsHolderData = new Quaretix.ValleTra.MicroCore.Users.Rights.RightsHolderData(true);
			}
		}
	}


	#endregion AccountData
	#region AccountModule

	public partial class AccountModule : Quaretix.ValleTra.MicroCore.Bases.ISObjectModule
	{
		#region CONSTRUCTOR

		public AccountModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		#endregion System opers

		#region Supportive methods

		/// <summary>
		/// Runs the base error handling first, then overrides its result for a SqlException. A
		/// message equal to DuplicatedUserName in any letter case gives ACCOUNTALREADYEXIST, and
		/// any other SQL message gives SQL_QUERY_ERROR. Every other exception keeps the base
		/// result.
		/// </summary>
		protected override RESULT_STATE ProcessStoreObjectError(Exception e)
		{
			RESULT_STATE retValue = base.ProcessStoreObjectError(e);

			
			if (e is SqlException)
			{
				// Both sides are upper-cased, so "duplicatedusername" matches, but the message
				// must be exactly that text; "DuplicatedUserName found" does not match and becomes
				// SQL_QUERY_ERROR.
				if (((SqlException)e).Message.ToUpper() != "DuplicatedUserName".ToUpper())
					return RESULT_STATE.SQL_QUERY_ERROR;
				else
					return RESULT_STATE.ACCOUNTALREADYEXIST;
			}
			else
				return retValue;
		}

		/// <summary>
		/// Looks up one account by user name through the procedure the caller names, passing the
		/// encryption flag and key name through. Only the first row is read, and no row gives
		/// ACCOUNTNOTFOUND with outAccountData left as passed.
		/// </summary>
		public RESULT_STATE ReadAccountByUsername(string inpUsername, bool useEncryption, string keyName, ref BaseData outAccountData, string ProcedureName)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;
			SqlParameter[] sqlParams = new SqlParameter[3];

			sqlParams[0] = new SqlParameter("@strUsername", DbType.AnsiStringFixedLength);
			sqlParams[0].Value = inpUsername;

			sqlParams[1] = new SqlParameter("@bitEncryptData", DbType.Boolean);
			sqlParams[1].Value = useEncryption;

			// Built with the name/value constructor, so the parameter type is inferred from the
			// string value instead of being set explicitly.
			sqlParams[2] = new SqlParameter("@strKeyName", keyName);

			SqlDataReader sqlRead = null;
			try
			{
				// Uses the two-argument ExecuteReader, while the other readers in this module call
				// ExecuteReaderTypedParams with an explicit command type.
				sqlRead = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, sqlParams);

				if (sqlRead.Read())
				{
					retVal = this.AssignObjectSQLData(ref outAccountData, sqlRead);

					if (retVal == RESULT_STATE.FINISHED)
					{	// create mapping
						// The procedure name is lower-cased before it is passed, so "SP_Read" and
						// "sp_read" produce the same name for the mapping.
						this.CreateColumnMapping(sqlRead, ref outAccountData.Data.ColumnMapping, ProcedureName.ToLower());
					}
				}
				else
				{
					retVal = RESULT_STATE.ACCOUNTNOTFOUND; //not found
				}
			}
			catch (Exception e)
			{
				// Logged at normal priority and swallowed; callers see only SQL_QUERY_ERROR.
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				// The null check covers the case where ExecuteReader throws before sqlRead is
				// assigned.
				if (sqlRead != null)
					sqlRead.Close();
			}

			return retVal;
		}

		/// <summary>
		/// Same read flow as ReadAccountByUsername, keyed by provider name and provider ID, with
		/// the encryption arguments placed after the procedure name. inpProviderID is a short, so
		/// only IDs from -32768 to 32767 can be looked up here, although
		/// AccountAttributes.ProviderID is an int.
		/// </summary>
		public RESULT_STATE ReadAccountByProvider(string inpProviderName, short inpProviderID, ref BaseData outAccountData, string ProcedureName,bool useEncryption, string keyName)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;
			SqlParameter[] sqlParams = new SqlParameter[4];

			sqlParams[0] = new SqlParameter("@strProviderName", DbType.AnsiStringFixedLength);
			sqlParams[0].Value = inpProviderName;

			sqlParams[1] = new SqlParameter("@intProviderID", DbType.Int16);
			sqlParams[1].Value = inpProviderID;

			sqlParams[2] = new SqlParameter("@bitEncryptData", DbType.Boolean);
			sqlParams[2].Value = useEncryption;

			sqlParams[3] = new SqlParameter("@strKeyName", keyName);

			SqlDataReader sqlRead = null;
			try
			{
				sqlRead = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(ProcedureName, CommandType.StoredProcedure, ProcedureName, sqlParams);

				if (sqlRead.Read())
				{
					retVal = this.AssignObjectSQLData(ref outAccountData, sqlRead);

					if (retVal == RESULT_STATE.FINISHED)
					{	// create mapping
						this.CreateColumnMapping(sqlRead, ref outAccountData.Data.ColumnMapping, ProcedureName.ToLower());
					}
				}
				else
				{
					retVal = RESULT_STATE.ACCOUNTNOTFOUND; //not found
				}
			}
				catch (Exception e)
			{
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (sqlRead != null)
					sqlRead.Close();
			}

			return retVal;
		}

		/// <summary>
		/// Same read flow, keyed by personal-data-holder ID and a group number; the result codes
		/// match the other readers, ACCOUNTNOTFOUND for no row and SQL_QUERY_ERROR for any
		/// exception.
		/// </summary>
		public RESULT_STATE ReadAccountByPersonalDataHolder(int idPersonalDataholder, int group,  ref BaseData outAccountData, string ProcedureName, bool useEncryption, string keyName)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;
			SqlParameter[] sqlParams = new SqlParameter[4];

			sqlParams[0] = new SqlParameter("@intIDPersonalDataHolder", DbType.AnsiStringFixedLength);
			sqlParams[0].Value = idPersonalDataholder;

			sqlParams[1] = new SqlParameter("@intGroup", DbType.Int32);
			sqlParams[1].Value = group;

			sqlParams[2] = new SqlParameter("@bitEncryptData", DbType.Boolean);
			sqlParams[2].Value = useEncryption;

			sqlParams[3] = new SqlParameter("@strKeyName", keyName);

			SqlDataReader sqlRead = null;
			try
			{
				sqlRead = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(ProcedureName, CommandType.StoredProcedure, ProcedureName, sqlParams);

				if (sqlRead.Read())
				{
					retVal = this.AssignObjectSQLData(ref outAccountData, sqlRead);

					if (retVal == RESULT_STATE.FINISHED)
					{	// create mapping
						this.CreateColumnMapping(sqlRead, ref outAccountData.Data.ColumnMapping, ProcedureName.ToLower());
					}
				}
				else
				{
					retVal = RESULT_STATE.ACCOUNTNOTFOUND; //not found
				}
			}
			catch (Exception e)
			{
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if (sqlRead != null)
					sqlRead.Close();
			}

			return retVal;
		}


		/// <summary>
		/// Stores a consent confirmation code for an account through a fixed procedure. FINISHED
		/// means only that the call did not throw; the number of rows affected is not checked.
		/// </summary>
		public RESULT_STATE WriteConsentConfirmationCode(string Code, int IDAccount, bool useEncryption, string keyName)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;

			SqlParameter[] sqlParams = new SqlParameter[4];

			sqlParams[0] = new SqlParameter("@strConfirmationCode", DbType.AnsiStringFixedLength);
			sqlParams[0].Value = Code;

			sqlParams[1] = new SqlParameter("@intIDAccount", DbType.Int32);
			sqlParams[1].Value = IDAccount;

			sqlParams[2] = new SqlParameter("@bitEncryptData", DbType.Boolean);
			sqlParams[2].Value = useEncryption;

			sqlParams[3] = new SqlParameter("@strKeyName", keyName);

			string ProcedureName = "sp_write_Account_ConsentConfirmationCode";

			try
			{
				this._MicroCore.DBEngineMod.ExecuteNonQuery(ProcedureName, CommandType.StoredProcedure, ProcedureName, sqlParams);
				retVal = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}

			return retVal;
		}

		/// <summary>
		/// Stores a new-password code through a fixed procedure. ReadRequestForNewPassword reads
		/// the code back, and DisableRequestForNewPassword acts on the same account ID.
		/// </summary>
		public RESULT_STATE WriteRequestForNewPassword(string Code, int IDAccount, bool useEncryption, string keyName)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;

			SqlParameter[] sqlParams = new SqlParameter[4];

			sqlParams[0] = new SqlParameter("@strNewPasswordCode", DbType.AnsiStringFixedLength);
			sqlParams[0].Value = Code;

			sqlParams[1] = new SqlParameter("@intIDAccount", DbType.Int32);
			sqlParams[1].Value = IDAccount;

			sqlParams[2] = new SqlParameter("@bitEncryptData", DbType.Boolean);
			sqlParams[2].Value = useEncryption;

			sqlParams[3] = new SqlParameter("@strKeyName", keyName);

			string ProcedureName = "sp_write_Account_RequestNewPassw";

			try
			{
				this._MicroCore.DBEngineMod.ExecuteNonQuery(ProcedureName, CommandType.StoredProcedure, ProcedureName, sqlParams);
				retVal = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}

			return retVal;
		}




		/// <summary>
		/// The out values are set before the query, so they are defined even on error or when no
		/// row comes back. No row leaves the status at INITIALIZED rather than ACCOUNTNOTFOUND, so
		/// callers must test for FINISHED.
		/// </summary>
		public RESULT_STATE ReadRequestForNewPassword(int IDAccount, out string Code, out DateTime Deadline, bool useEncryption, string keyName)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;

			SqlParameter[] sqlParams = new SqlParameter[3];
		
			sqlParams[0] = new SqlParameter("@intIDAccount", DbType.Int32);
			sqlParams[0].Value = IDAccount;

			sqlParams[1] = new SqlParameter("@bitEncryptData", DbType.Boolean);
			sqlParams[1].Value = useEncryption;

			sqlParams[2] = new SqlParameter("@strKeyName", keyName);

			string ProcedureName = "sp_read_Account_RequestNewPassw";

			Deadline = DateTime.MinValue;
			Code = string.Empty;

			SqlDataReader sqlRead = null;
			try
			{
				sqlRead = _MicroCore.DBEngineMod.ExecuteReaderTypedParams(ProcedureName, CommandType.StoredProcedure, ProcedureName, sqlParams);

				if (sqlRead.Read())
				{
					// Column 0 holds the code and column 1 the deadline; a database null gives an
					// empty string or DateTime.MinValue.
					Code = sqlRead.IsDBNull(0) ? string.Empty : sqlRead.GetString(0);
					Deadline = sqlRead.IsDBNull(1) ? DateTime.MinValue : sqlRead.GetDateTime(1);
	
					// When column 3 is true and column 2 is non-empty, column 2 replaces the code.
					// With col0 "abc", col3 true and col2 "xyz", Code becomes "xyz". If col2 is
					// empty or null, Code stays "abc".
					bool useAllEncryption = !sqlRead.IsDBNull(3) && sqlRead.GetBoolean(3);
					if (useAllEncryption){
						string encryptedData = string.Empty;
						if (!sqlRead.IsDBNull(2)) {
							encryptedData = sqlRead.GetString(2);
							if (!string.IsNullOrEmpty(encryptedData)) Code = encryptedData;
						}
					}
					retVal = RESULT_STATE.FINISHED;                    
				}
			}
			catch (Exception e)
			{
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}
			finally
			{
				if(sqlRead != null)
					sqlRead.Close();
			}

			return retVal;
		}

		/// <summary>
		/// Takes only the account ID, without the encryption flag and key name that the write and
		/// read calls pass.
		/// </summary>
		public RESULT_STATE DisableRequestForNewPassword(int IDAccount)
		{
			RESULT_STATE retVal = RESULT_STATE.INITIALIZED;

			SqlParameter[] sqlParams = new SqlParameter[1];
			sqlParams[0] = new SqlParameter("@intIDAccount", DbType.Int32);
			sqlParams[0].Value = IDAccount;

			string ProcedureName = "sp_disable_Account_RequestNewPassw";

			try
			{
				this._MicroCore.DBEngineMod.ExecuteNonQuery(ProcedureName, CommandType.StoredProcedure, ProcedureName, sqlParams);
				retVal = RESULT_STATE.FINISHED;
			}
			catch (Exception e)
			{
				this._MicroCore.WriteError(e, (int)TracePrior.TP_Normal);
				retVal = RESULT_STATE.SQL_QUERY_ERROR;
			}

			return retVal;

		}

		/// <summary>
		/// Always returns FINISHED, even on a cache miss. A miss, or a cached object that is not
		/// AccountData, leaves outData null, so callers must test outData instead of the status.
		/// </summary>
		protected override RESULT_STATE AssignFromCache(int inpKeyID, ref BaseData outData)
		{
			outData = null;
			object obj = this._MicroCore.CacheMod.Get(CacheObjectTypes.MicroCoreAccount, inpKeyID.ToString());
			if (obj != null && obj is AccountData)
			{
				outData = (AccountData)obj;
			}
			return RESULT_STATE.FINISHED;
		}

		protected override RESULT_STATE SaveToCache(int inpKeyID, BaseData inpData)
		{
			// The key is the decimal text of the ID, for example "42", stored under the account
			// cache type. The absolute expiry is twenty minutes after the local time of the call.
			_MicroCore.CacheMod.Add(CacheObjectTypes.MicroCoreAccount, inpKeyID.ToString(), inpData, DateTime.Now.AddMinutes(20));
			return RESULT_STATE.FINISHED;
		}

		#endregion
	}

	#endregion

	#region AccountGroupAttributes
	/// <summary>
	/// Attributes for an account group, keyed by IDAccountGroup. Type is an Int16 that defaults to
	/// 2, and the other keys start at Int32.MinValue.
	/// </summary>
	public class AccountGroupAttributes : ISObjectBaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDAccountGroup;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDAccountGroup = Value;
		}

		public int IDAccountGroup = Int32.MinValue;         /// unique key
		public Int16 Type = 2;                              /// must be types of AccountGroupModule
		public int IDRightsHolder = Int32.MinValue;         /// key referencing a rightsholder
		public int IDPriceList = Int32.MinValue;            /// key referencing a marketing campaign
	}

	#endregion

	#region AccountInAccountGroupAttributes
	/// <summary>
	/// Link row between one account and one account group with its own IDRow key. It derives from
	/// BaseAttributes rather than ISObjectBaseAttributes like the other attribute classes here.
	/// </summary>
	public class AccountInAccountGroupAttributes : BaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDRow;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDRow = Value;
		}

		public int IDRow = Int32.MinValue;  /// unique key
		public int IDAccount = Int32.MinValue;  /// key referencing an account
		public int IDAccountGroup = Int32.MinValue;  /// key referencing an account group

	}



	#endregion AccountInAccountGroupAttributes
}
