/*
 * Declares attribute and data classes for addresses, countries, country VAT rates, firms and
 * subjects, together with module classes that are built on the micro core. A subject links to
 * three address keys and a firm key, and a firm links to one address key. The only database access
 * reads a country's language-dependent ID from the third column of sp_read_Country and reports
 * failures through the core's message log instead of throwing. Module methods here return
 * RESULT_STATE values cast to int rather than the enum itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Quaretix.ValleTra.DatabaseLayer;

using Quaretix.ValleTra.Misc;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.MicroCore.Users.Accounts;
using Quaretix.ValleTra.MicroCore.Users.Rights;

namespace Quaretix.ValleTra.MicroCore.Users.Subjects
{
	///ADDRESS
	#region AddressAttributes

	public class AddressAttributes : ISObjectBaseAttributes
	{
		/// <summary>
		/// The base key methods read and write IDAddress, which starts at Int32.MinValue like
		/// IDCountry; the text fields start empty.
		/// </summary>
		public override int GetPrimaryKey()
		{
			return this.IDAddress;
		}

		public override void SetPrimaryKey(int Value)
		{
			this.IDAddress = Value;
		}

		public int IDAddress = Int32.MinValue;                      /// unique key
		public string FirstName = String.Empty;
		public string Surname = String.Empty;
		public string PreAcademic = String.Empty;
		public string PostAcademic = String.Empty;
		public string Street = String.Empty;
		public string Street2 = String.Empty;
		public string StreetNo = String.Empty;
		public string StreetNo2 = String.Empty;
		public string City = String.Empty;
		public string ZipCode = String.Empty;
		public string State = String.Empty;
		public string Email = String.Empty;
		public string Fax = String.Empty;
		public string Phone = String.Empty;
		public string CellPhone = String.Empty;
		public string Www = String.Empty;
		public string BankAccount = String.Empty;
		public int IDCountry = Int32.MinValue;
		public string FirmName = String.Empty;
		public string CompanyID = String.Empty;
		public string TaxID = String.Empty;
		public bool TaxPayer = false;
		/// <summary>
		/// Int16 status value defaulting to 0, kept alongside TaxPayerVerifiedOn, which defaults to
		/// the null date value.
		/// </summary>
		public Int16 TaxPayerVerification = 0;
		public DateTime TaxPayerVerifiedOn = DBEngine.DATETIME_NULL_VALUE;
		public string TaxIDVerificationCode = String.Empty;

		/// <summary>
		/// Kept as a separate field from TaxID, so the entered and the verified tax number can
		/// differ.
		/// </summary>
		public string VerifiedTaxID = String.Empty;
	}

	#endregion

	#region AddressData
	/// <summary>
	/// Has no constructor of its own, so Address is null until a caller assigns it.
	/// </summary>
	public class AddressData : GenISObjectData
	{
		public AddressAttributes Address;
	}

	#endregion

	#region AddressModule
	/// <summary>
	/// Only forwards the core module to BaseModule.
	/// </summary>
	public class AddressModule : BaseModule
	{
		public AddressModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
	}

	#endregion

	#region AddressBasicRequestsModule

	/// <summary>
	/// All methods here are private and return RESULT_STATE values as int.
	/// </summary>
	public class AddressBasicRequestsModule : BaseModule
	{
		#region CONSTRUCTOR

		public AddressBasicRequestsModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#endregion System opers

		#region system method

		private int CreateAddressLogEntry(int inpAddressID, string inpRefusalReason, int inpSessionID, ref LoggedRequest outLoggedRequest)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		private int CreateAddressSupplyFCID(ref int outFunctionClassID)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}


		private int UpdateAddressSupplyAI(ref string outAcceptInfo)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}

		private int UpdateAddressSupplyFCID(ref int outFunctionClassID)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}


		private int UpdateAddressLogEntry(
			string inpAcceptInfo,
			string inpRefusalReason,
			ref LoggedRequest outLoggedRequest)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}

		private int DeleteAddressLogEntry(
			string inpAcceptInfo,
			int inpAddressID,
			string inpRefusalReason,
			ref LoggedRequest outLoggedRequest)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}

		private int DeleteAddressSupplyFC(ref int outFunctionClassID)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}

		private int DeleteAddressSupplyAI(ref string outAcceptInfo)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			return retVal;
		}

		#endregion
	}

	#endregion

	#region CountryAttributes
	/// <summary>
	/// Serializable attributes for one country, keyed by IDCountry and derived from the
	/// settings-capable attribute base.
	/// </summary>
	[Serializable]
	public class CountryAttributes : ISObjectBaseWithSettingAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDCountry;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDCountry = Value;
		}

		public int IDCountry = Int32.MinValue;          /// unique key
		public string TextCode = String.Empty;          /// text Identifier will be subtituted by text if needed
		public int IDLanguageDependant = Int32.MinValue;    /// Language dependent part
		/// <summary>
		/// The default comes from CountryModule.DEFAULT_ADDRESSFORMAT, so changing that constant
		/// changes the format of every new instance.
		/// </summary>
		public string AddressFormat = Quaretix.ValleTra.MicroCore.Users.Subjects.CountryModule.DEFAULT_ADDRESSFORMAT;  /// Default format
		public bool Disabled = false;
		public bool IsEUMember = false;         /// is c state member of EU ?
		public bool UseCountryVAT = false;      /// does this state use VAT or not ?
		public int IDCurrency = Int32.MinValue;
	}

	#endregion

	#region CountryData
	/// <summary>
	/// A plain container that does not derive from GenISObjectData, unlike AddressData, FirmData
	/// and SubjectData; all three members are null until assigned.
	/// </summary>
	public class CountryData
	{
		public Quaretix.ValleTra.MicroCore.Bases.ISObjectData ISObjectData;
		public LangDependantData LanguageDependantData;
		public CountryAttributes Country;
	}

	#endregion

	#region CountryModule

	public class CountryModule : BaseModule
	{
		#region CONSTRUCTOR

		public CountryModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#endregion System opers
		#region CONST

		/// <summary>
		/// A const, so assemblies that reference it compile its value into their own code and must
		/// be rebuilt to see a change.
		/// </summary>
		public const string DEFAULT_ADDRESSFORMAT = "STANDARD";

		#endregion
		
		#region parameterless methods

		/// <summary>
		/// Public entry that forwards to GetCountryLangDependantID and returns its status
		/// unchanged.
		/// </summary>
		public int ReadCountryLangDependantID(int inpCountryID, ref int outLangDependantID)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			retVal = this.GetCountryLangDependantID(inpCountryID, ref outLangDependantID);

			return retVal;
		}

		#endregion

		#region system method

		/// <summary>
		/// Reads the first row of sp_read_Country for one country ID and takes column index 2 as an
		/// Int32. When no row comes back the result is still FINISHED and the out value keeps what
		/// the caller passed. For example, a caller passing 0 for a missing country gets 0 back.
		/// </summary>
		private int GetCountryLangDependantID(int inpCountryID, ref int outLangDependantID)
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;
			SqlParameter[] sqlParams = new SqlParameter[1];

			sqlParams[0] = new SqlParameter("@ID_country", DbType.Int32);
			sqlParams[0].Value = inpCountryID;

			try
			{
				SqlDataReader sqlRead = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Country", sqlParams);
				if (sqlRead.Read())
					outLangDependantID = sqlRead.GetInt32(2);

				sqlRead.Close();
				retVal = (int)RESULT_STATE.FINISHED;
			}
			catch (Exception loExc)
			{
				// Instead of WriteError, the failure is sent as a message request to the debug log
				// file. It carries the exception source and message at normal priority, and the
				// method then returns SQL_QUERY_ERROR.
				Quaretix.ValleTra.Misc.Logging.MessageLogRequest loEvent = new Quaretix.ValleTra.Misc.Logging.MessageLogRequest();

				loEvent.Description = loExc.Source;
				loEvent.Message = loExc.Message;
				loEvent.Priority = (int)TracePrior.TP_Normal;
				loEvent.LogFileID = Quaretix.ValleTra.Misc.Logging.LogFileIdentifier.Debug;
				loEvent.RequestType = Quaretix.ValleTra.Misc.Logging.LogRequestType.BeginFunction;
				_MicroCore.LogObjectMod.WriteMessage(loEvent);

				retVal = (int)RESULT_STATE.SQL_QUERY_ERROR;
			}
			return retVal;
		}

		private int CreateCountry()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			this.StoreCountry();

			return retVal;
		}

		private int StoreCountry()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		private int AddCountryVATRateRequest()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		private int SplitCountryData()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		#endregion system method
	}

	#endregion	

	#region CountryVATRateAttributes
	/// <summary>
	/// Serializable row tying a country to a VAT rate row; Rate is a double that defaults to
	/// -2147483648.0.
	/// </summary>
	[Serializable]
	public class CountryVatRateAttributes : BaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDRow;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDRow = Value;
		}

		public int IDRow = Int32.MinValue;      /// unique key
		public double Rate = Int32.MinValue;        /// Rate table zero row
		public int IDCountry = Int32.MinValue;      /// key referencing the country 
		public int IDVatRate = Int32.MinValue;      /// key referencing any country vatrate row 
	}
	#endregion CountryVATRateAttributes

	#region CountryVATRateModule

	public class CountryVATRateModule : BaseModule
	{
		#region CONSTRUCTOR

		public CountryVATRateModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#endregion System opers

		#region system method

		private int StoreCountryVATRate()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		#endregion
	}

	#endregion

	#region FirmAttributes

	/// <summary>
	/// Attributes for one firm. TaxPayer defaults to true here while AddressAttributes.TaxPayer
	/// defaults to false, so a new firm counts as a tax payer until it is told otherwise.
	/// </summary>
	public class FirmAttributes : ISObjectBaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDFirm;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDFirm = Value;
		}

		public int IDFirm = Int32.MinValue;        /// unique key
		public string CompanyName = String.Empty;
		public string CompanyID = String.Empty;
		public string TaxID = String.Empty;

		public string VerifiedTaxID = String.Empty;
		public int IDFirmAddress = Int32.MinValue; /// key referencing address
		public bool TaxPayer = true;
		public Int16 TaxPayerVerification = 0;
		public DateTime TaxPayerVerifiedOn = DBEngine.DATETIME_NULL_VALUE;
		public string TaxIDVerificationCode = String.Empty;
	}

	#endregion
	#region FirmData

	/// <summary>
	/// Firm is null until a caller assigns it.
	/// </summary>
	public class FirmData : GenISObjectData
	{
		public FirmAttributes Firm = null;
	}

	#endregion FirmData

	#region FirmModule

	public class FirmModule : Quaretix.ValleTra.MicroCore.Bases.ISObjectModule
	{
		#region CONSTRUCTOR

		public FirmModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#endregion
	}

	#endregion

	#region SubjectAttributes
	/// <summary>
	/// Links one subject to its contact, delivery and invoice addresses and to a firm; all four
	/// keys start at Int32.MinValue.
	/// </summary>
	public class SubjectAttributes : ISObjectBaseAttributes
	{
		public override int GetPrimaryKey()
		{
			return IDSubject;
		}

		public override void SetPrimaryKey(int Value)
		{
			IDSubject = Value;
		}

		public int IDSubject = Int32.MinValue;             /// primary key
		public int IDContactAddress = Int32.MinValue;      /// key referencing address table
		public int IDDeliveryAddress = Int32.MinValue;     /// key referencing address table
		public int IDInvoiceAddress = Int32.MinValue;      /// key referencing address table
		public int IDFirm = Int32.MinValue;                /// key referencing firm table
	}
	#endregion
	#region SubjectData
	public class SubjectData : GenISObjectData
	{
		public SubjectAttributes Subject = null;

		public SubjectData() { }

		/// <summary>
		/// With AsEmpty true, Subject and the inherited ISObjectData get fresh empty instances;
		/// unlike AccountData there is no rights-holder part. With false, Subject stays null.
		/// </summary>
		public SubjectData(bool AsEmpty) : base()
		{
			//member of base isn't set to null ! set it to an empty attributes
			if (AsEmpty)
			{
				Subject = new SubjectAttributes();
				this.ISObjectData = new Quaretix.ValleTra.MicroCore.Bases.ISObjectData(true);
			}
		}
	}


	#endregion SubjectData



	#region SubjectModule

	public class SubjectModule : Quaretix.ValleTra.MicroCore.Bases.ISObjectModule
	{
		#region CONSTRUCTOR

		public SubjectModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}

		#endregion
	}
	#endregion SubjectModule
	#region SubjectRequestsModule

	/// <summary>
	/// Private methods here return RESULT_STATE values as int, like those of
	/// AddressBasicRequestsModule.
	/// </summary>
	public class SubjectRequestsModule : BaseModule
	{
		#region CONSTRUCTOR

		public SubjectRequestsModule(Quaretix.ValleTra.MicroCore.MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
		{
		}
		#endregion System opers

		#region system method

		private int AddOptionalFieldToSubjectRequest()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		private int AssignInvoiceAddressToSubjectReq()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		private int AssignContactAddressToSubjectReq()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}

		private int AssignDeliveryAddressToSubjectReq()
		{
			int retVal = (int)RESULT_STATE.INITIALIZED;

			return retVal;
		}
		#endregion
	}

	#endregion
}
