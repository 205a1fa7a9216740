/*
 * Integration tests of the account, account-group, role, partner, country, firm and subject
 * requests reached through MicroCoreModule, run against the database of a shared DatabaseFixture.
 * Each test seeds rows with SQL through _db.Execute, calls one or more module requests, and checks
 * both the returned result (a RESULT_STATE, or its int value for requests that return int) and
 * what was stored, read back with _db.Scalar. The helpers Columns, Create, NewAccount, NewGroup
 * and Assign build the column lists and the common seed data, and each test uses its own IDs and
 * names. The key tests store a symmetric key row, open it by name on the module before the calls
 * that pass it, and close it at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaretix.ValleTra.BusinessLayer.BusinessConfig;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Users.Accounts;
using Quaretix.ValleTra.MicroCore.Users.Subjects;
using Xunit;

namespace MicroCore.Tests
{
	/// <summary>
	/// Tests in the xUnit collection "db" share one DatabaseFixture instance and do not run in
	/// parallel with each other, so rows written by one test remain visible to later ones.
	/// </summary>
	[Collection("db")]
	public class AccountsTests
	{
		/// <summary>
		/// The AccountGroup, AccountRequests, Role, AccountPartner and Country requests return int,
		/// so their results are compared with this int form of FINISHED.
		/// </summary>
		const int Finished = (int)RESULT_STATE.FINISHED;
		readonly DatabaseFixture _db;
		readonly MicroCoreModule _micro;

		public AccountsTests(DatabaseFixture db)
		{
			_db = db;
			_micro = db.Micro;
		}

		/// <summary>
		/// Maps each name to itself, for the case where the attribute property and the procedure
		/// column carry the same name.
		/// </summary>
		static List<MappedColumn> Columns(params string[] names)
		{
			List<MappedColumn> columns = new List<MappedColumn>();
			foreach (string name in names)
				columns.Add(new MappedColumn(name, name));
			return columns;
		}

		/// <summary>
		/// Built once and shared by every Create call; it includes the provider columns, so
		/// NewAccount's provider values reach the row.
		/// </summary>
		static readonly List<MappedColumn> CreateColumns = Columns("Username", "Password", "IDRightsHolder", "IDPersonalDataHolder", "ProviderName", "ProviderID");

		static object Column(BaseData data, string name)
		{
			// ColumnMapping is looked up by the lower-cased name and gives the index of that
			// column in the row held by data.Data.
			return data.Data[data.Data.ColumnMapping[name.ToLower()]];
		}

		/// <summary>
		/// Account and Attributes point to the same object, so values the create request writes
		/// back, such as IDAccount, appear on the caller's AccountAttributes. A non-null keyName
		/// also sets the flag that makes the request use that key.
		/// </summary>
		RESULT_STATE Create(AccountAttributes account, string keyName = null)
		{
			AccountData data = new AccountData(true);
			data.Account = account;
			data.Attributes = account;
			return _micro.Users.Accounts.Account.CreateObjectRequest(data, CreateColumns, "sp_create_Account", true, keyName != null, keyName);
		}

		/// <summary>
		/// The int.MinValue defaults and provider 0 are passed through unchanged whenever a test
		/// does not give its own values.
		/// </summary>
		int NewAccount(string name, int rightsHolder = int.MinValue, int personalDataHolder = int.MinValue, short provider = 0)
		{
			AccountAttributes account = new AccountAttributes { Username = name, Password = "pw", IDRightsHolder = rightsHolder, IDPersonalDataHolder = personalDataHolder, ProviderName = "idp", ProviderID = provider };
			Assert.Equal(RESULT_STATE.FINISHED, Create(account));
			// Relies on the create request having filled IDAccount on the same object that was
			// passed in.
			return account.IDAccount;
		}

		[Fact]
		public void CreateAndUpdateRefuseADuplicatedUserName()
		{
			int id = NewAccount("acc-first");
			// Username is stored as bytes; convert_from turns them back into UTF-8 text for the
			// comparison.
			Assert.Equal("acc-first", _db.Scalar("SELECT convert_from(Username, 'UTF8') FROM Account WHERE IDAccount = " + id));
			// A second account with an existing name is refused, even with a different password.
			Assert.Equal(RESULT_STATE.ACCOUNTALREADYEXIST, Create(new AccountAttributes { Username = "acc-first", Password = "x" }));

			AccountData data = new AccountData(true);
			// Attributes must point to Account, because the update reads its column values through
			// Attributes.
			data.Attributes = data.Account;
			data.Account.IDAccount = NewAccount("acc-second");
			data.Account.Username = "acc-renamed";
			data.Account.Password = "new";
			List<MappedColumn> columns = Columns("IDAccount", "Username", "Password");
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Accounts.Account.UpdateObjectRequest(data, columns, "sp_update_Account", false, false, null));
			Assert.Equal("new", _db.Scalar("SELECT Password FROM Account WHERE Username = convert_to('acc-renamed', 'UTF8')"));
			data.Account.Username = "acc-first";
			// Renaming the second account to the first account's name is refused in the same way
			// as a duplicate on create.
			Assert.Equal(RESULT_STATE.ACCOUNTALREADYEXIST, _micro.Users.Accounts.Account.UpdateObjectRequest(data, columns, "sp_update_Account", false, false, null));
		}

		[Fact]
		public void ReadAccountByUsername()
		{
			int id = NewAccount("acc-byname");
			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Accounts.Account.ReadAccountByUsername("acc-byname", false, null, ref read, "sp_read_AccountByUsername"));
			Assert.Equal(id, Column(read, "IDAccount"));
			// The same read variable is reused; a name with no account gives ACCOUNTNOTFOUND.
			Assert.Equal(RESULT_STATE.ACCOUNTNOTFOUND, _micro.Users.Accounts.Account.ReadAccountByUsername("acc-nobody", false, null, ref read, "sp_read_AccountByUsername"));
		}

		[Fact]
		public void ReadAccountByProvider()
		{
			int id = NewAccount("acc-byprovider", int.MinValue, int.MinValue, 4019);
			BaseData read = null;
			// The lookup uses the pair of provider name "idp" (set by NewAccount) and provider ID
			// 4019.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Accounts.Account.ReadAccountByProvider("idp", 4019, ref read, "sp_read_AccountByProvider", false, null));
			Assert.Equal(id, Column(read, "IDAccount"));
		}

		[Fact]
		public void ReadAccountByPersonalDataHolderOnlyInItsGroup()
		{
			int id = NewAccount("acc-holder", int.MinValue, 64011);
			_db.Execute("INSERT INTO Account_in_account_group (IDAccount, IDAccountGroup) VALUES (" + id + ", 64012)");
			BaseData read = null;
			// Account 64011's holder is found only through group 64012, which the account has just
			// joined; asking with group 64013 below gives ACCOUNTNOTFOUND.
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Accounts.Account.ReadAccountByPersonalDataHolder(64011, 64012, ref read, "sp_read_AccountByPersonalDataHolder", false, null));
			Assert.Equal(id, Column(read, "IDAccount"));
			Assert.Equal(RESULT_STATE.ACCOUNTNOTFOUND, _micro.Users.Accounts.Account.ReadAccountByPersonalDataHolder(64011, 64013, ref read, "sp_read_AccountByPersonalDataHolder", false, null));
		}

		[Fact]
		public void WriteConsentConfirmationCode()
		{
			int id = NewAccount("acc-consent");
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Accounts.Account.WriteConsentConfirmationCode("consent-1", id, false, null));
			Assert.Equal("consent-1", _db.Scalar("SELECT convert_from(ConsentConfirmationCode, 'UTF8') FROM Account WHERE IDAccount = " + id));
		}

		[Fact]
		public void PasswordRequestIsWrittenReadWithDeadlineAndDisabled()
		{
			int id = NewAccount("acc-password");
			AccountModule accounts = _micro.Users.Accounts.Account;
			Assert.Equal(RESULT_STATE.FINISHED, accounts.WriteRequestForNewPassword("reset-1", id, false, null));
			string code;
			DateTime deadline;
			Assert.Equal(RESULT_STATE.FINISHED, accounts.ReadRequestForNewPassword(id, out code, out deadline, false, null));
			Assert.Equal("reset-1", code);
			// The expected value exists only when the stored deadline lies more than 23 hours
			// ahead, so this also checks how far ahead the deadline was set, and that the out
			// value equals the stored one.
			Assert.Equal(_db.Scalar("SELECT NewPasswordDeadline FROM Account WHERE NewPasswordDeadline > now() + interval '23 hours' AND IDAccount = " + id), deadline);

			Assert.Equal(RESULT_STATE.FINISHED, accounts.DisableRequestForNewPassword(id));
			// After disabling, the request can no longer be read: the result is INITIALIZED and
			// the code comes back empty.
			Assert.Equal(RESULT_STATE.INITIALIZED, accounts.ReadRequestForNewPassword(id, out code, out deadline, false, null));
			Assert.Equal(string.Empty, code);
		}

		void NewGroup(int id, short type)
		{
			// The rights holder is id + 1000 and the price list id + 2000; for example, group
			// 64021 gets holder 65021 and group 64022 gets price list 66022.
			_db.Execute("INSERT INTO Account_group (IDAccountGroup, Type, IDRightsHolder, IDPriceList) VALUES (" + id + ", " + type + ", " + (id + 1000) + ", " + (id + 2000) + ")");
		}

		[Fact]
		public void ReadAccountGroupRightsHolderID()
		{
			NewGroup(64021, 3);
			int holder = 0;
			Assert.Equal(Finished, _micro.Users.Accounts.AccountGroup.ReadAccountGroupRightsHolderID(64021, ref holder));
			Assert.Equal(65021, holder);
		}

		[Fact]
		public void ReadAccountGroupAssignedPriceList()
		{
			NewGroup(64022, 3);
			int priceList = 0;
			Assert.Equal(Finished, _micro.Users.Accounts.AccountGroup.ReadAccountGroupAssignedPriceList(64022, ref priceList));
			Assert.Equal(66022, priceList);
		}

		[Fact]
		public void ReadAccountGroupType()
		{
			NewGroup(64023, 7);
			short type = 0;
			Assert.Equal(Finished, _micro.Users.Accounts.AccountGroup.ReadAccountGroupType(64023, ref type));
			Assert.Equal(7, type);
		}

		[Fact]
		public void ReadAccountGroupIDByTypeFromListGoesOnUntilTheTypeMatches()
		{
			NewGroup(64031, 5);
			NewGroup(64032, 6);
			NewGroup(64033, 6);
			int found = -1;
			// The list is walked in order: 64031 has type 5, 64032 is the first of type 6, so
			// 64032 is returned even though 64033 has type 6 as well.
			Assert.Equal(Finished, _micro.Users.Accounts.AccountGroup.ReadAccountGroupIDByTypeFromList(new ArrayList { 64031, 64032, 64033 }, 6, ref found));
			Assert.Equal(64032, found);
			// With no group of type 9 in the list, found is reset from 64032 to 0; the return
			// value of this call is not checked.
			_micro.Users.Accounts.AccountGroup.ReadAccountGroupIDByTypeFromList(new ArrayList { 64031, 64033 }, 9, ref found);
			Assert.Equal(0, found);
		}

		[Fact]
		public void ReadAccountGroupTypeForDiscountSupply()
		{
			// The setting is reached through three linked rows: section "Users", subsection
			// "AccountGroup" and key AccountGroupTypeForDiscountSupply, with the stored text '4'
			// read back as short 4.
			_db.Execute("INSERT INTO GlobalSettSection (IDGlobalSettSection, SectionCode) VALUES (64041, 'Users');" +
				"INSERT INTO GlobalSettSubSection (IDGlobalSettSubSection, IDGlobalSettSection, SubSectionCode) VALUES (64042, 64041, 'AccountGroup');" +
				"INSERT INTO GlobalSettValue (IDGlobalSettSubSection, KeyName, Value) VALUES (64042, 'AccountGroupTypeForDiscountSupply', '4')");
			short type = 0;
			Assert.Equal(Finished, _micro.Users.Accounts.AccountGroup.ReadAccountGroupTypeForDiscountSupply(ref type));
			Assert.Equal(4, type);
		}

		[Fact]
		public void ReadAccountNumberOfOrders()
		{
			// Two orders belong to account 64051 and one to 64052, so the count for 64051 must be
			// 2.
			_db.Execute("INSERT INTO Orders (ID_account) VALUES (64051), (64051), (64052)");
			int count = -1;
			Assert.Equal(Finished, _micro.Users.Accounts.AccountRequests.ReadAccountNumberOfOrdersRequest(64051, ref count));
			Assert.Equal(2, count);
		}

		// session S of a new account with rights holder S; granted: the holder has ACCESS to IS object 0
		int Assign(int session, bool granted, int group)
		{
			// The session number doubles as the account's rights holder, so the rights row below
			// is the one that decides the outcome.
			int account = NewAccount("acc-assign-" + session, session);
			_db.Execute("INSERT INTO SessionTable (IDSession, LoggedIn, Active, IDAccount) VALUES (" + session + ", now(), true, " + account + ");" +
				"INSERT INTO RightsToISObject (IDISObject, IDRightsHolder, ACCESS) VALUES (0, " + session + ", " + (granted ? 1 : 0) + ")");
			string accept = string.Empty, refusal = string.Empty;
			return _micro.Users.Accounts.AccountRequests.AssignAccountToAccountGroupReq(group, account, session, ref accept, ref refusal);
		}

		[Fact]
		public void AssignAccountToAccountGroupOnlyWithTheRightAndLogged()
		{
			// The count is taken first because other tests in the collection can have logged
			// requests already; each Assign call is expected to add exactly one row, whether it is
			// granted or refused.
			long logged = (long)_db.Scalar("SELECT count(*) FROM LoggedRequest");
			Assert.Equal(Finished, Assign(64061, true, 64062));
			Assert.Equal(1L, _db.Scalar("SELECT count(*) FROM Account_in_account_group WHERE IDAccountGroup = 64062"));
			Assert.Equal(logged + 1, _db.Scalar("SELECT count(*) FROM LoggedRequest"));

			// Without ACCESS, the request returns INITIALIZED and no membership row is written,
			// but it is still logged.
			Assert.Equal((int)RESULT_STATE.INITIALIZED, Assign(64063, false, 64064));
			Assert.Equal(0L, _db.Scalar("SELECT count(*) FROM Account_in_account_group WHERE IDAccountGroup = 64064"));
			Assert.Equal(logged + 2, _db.Scalar("SELECT count(*) FROM LoggedRequest"));
		}

		[Fact]
		public void ReadRoleRightsHolderID()
		{
			_db.Execute("INSERT INTO Role (IDRole, IDRightsHolder) VALUES (64071, 64072)");
			int holder = 0;
			Assert.Equal(Finished, _micro.Users.Accounts.Role.ReadRoleRightsHolderID(64071, ref holder));
			Assert.Equal(64072, holder);
		}

		[Fact]
		public void StoreAccountPartnerDataAndReadItsID()
		{
			AccountPartnerData data = new AccountPartnerData();
			data.AccountPartner = new AccountPartner { Margin = 0.1, FollowingMargin = 0.2, FollowingMarginExpiry = new DateTime(2027, 1, 31),
				AccountingPeriodType = 1, AccountingMonthStartingDay = 5, AccountingMonthNumberOfDays = 30, CustomerDiscount = 0.05, PartnerID = 64082 };
			int id = 0;
			Assert.Equal(Finished, _micro.Users.Accounts.AccountPartner.StoreAccountPartnerData(64081, data, ref id));
			// The stored row must carry the returned ID, account 64081, the given margin and
			// partner 64082.
			Assert.Equal(64082, _db.Scalar("SELECT partner_ID FROM Account_partner WHERE ID_account_partner = " + id + " AND ID_account = 64081 AND margin = 0.1"));

			int read = 0;
			// Reading the partner ID of account 64081 must give back the ID returned by the store.
			Assert.Equal(Finished, _micro.Users.Accounts.AccountPartner.ReadAccountAccountPartnerID(64081, ref read));
			Assert.Equal(id, read);
		}

		[Fact]
		public void ReadCountryLangDependantID()
		{
			_db.Execute("INSERT INTO Country (IDCountry, TextCode, IDLanguageDependant) VALUES (64091, 'CZ', 64092)");
			int langDependant = 0;
			Assert.Equal(Finished, _micro.Users.Subjects.Country.ReadCountryLangDependantID(64091, ref langDependant));
			Assert.Equal(64092, langDependant);
		}

		[Fact]
		public void CreateAndReadFirmAndSubject()
		{
			FirmData firm = new FirmData { Firm = new FirmAttributes { CompanyName = "Acme", CompanyID = "12345678", TaxID = "CZ12345678" } };
			firm.Attributes = firm.Firm;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Subjects.Firm.CreateObjectRequest(firm, Columns("CompanyName", "CompanyID", "TaxID", "TaxPayer"), "sp_create_Firm", false, false, null));
			SubjectData subject = new SubjectData(true);
			subject.Attributes = subject.Subject;
			// The subject links to the firm through the IDFirm that the firm create wrote back.
			subject.Subject.IDFirm = firm.Firm.IDFirm;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Subjects.Subject.CreateObjectRequest(subject, Columns("IDContactAddress", "IDDeliveryAddress", "IDInvoiceAddress", "IDFirm"), "sp_create_Subject", false, false, null));

			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Subjects.Subject.ReadObjectRequest(subject.Subject.IDSubject, ref read, "sp_read_Subject", "intIDSubject", false, false, null));
			Assert.Equal(firm.Firm.IDFirm, Column(read, "IDFirm"));
			// The contact address was never set, so the read row holds DBNull for it.
			Assert.Equal(DBNull.Value, Column(read, "IDContactAddress"));
			Assert.Equal(RESULT_STATE.FINISHED, _micro.Users.Subjects.Firm.ReadObjectRequest(firm.Firm.IDFirm, ref read, "sp_read_Firm", "intIDFirm", false, false, null));
			Assert.Equal("Acme", Column(read, "CompanyName"));
			Assert.Equal(true, Column(read, "TaxPayer"));
		}

		[Fact]
		public void PersonalDataAndCodesAreProtectedWithTheKey()
		{
			// The key's secret is stored encrypted with the certificate password; OpenKey is given
			// the same key name, certificate and password.
			_db.Execute("INSERT INTO SymmetricKey (KeyName, Decryptor, Secret) VALUES ('AccountsKey', 'AccountsCert', pgp_sym_encrypt('accounts-secret', 'cert-pw'))");
			AccountModule accounts = _micro.Users.Accounts.Account;
			accounts.OpenKey("AccountsKey", "AccountsCert", "cert-pw");
			AccountAttributes account = new AccountAttributes { Username = "acc-secret", Password = "pw" };
			Assert.Equal(RESULT_STATE.FINISHED, Create(account, "AccountsKey"));
			// Decrypting the stored Username with the key's secret proves it was written encrypted
			// with that key.
			Assert.Equal("acc-secret", _db.Scalar("SELECT pgp_sym_decrypt(Username, 'accounts-secret') FROM Account WHERE IDAccount = " + account.IDAccount));

			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, accounts.ReadAccountByUsername("acc-secret", true, "AccountsKey", ref read, "sp_read_AccountByUsername"));
			Assert.Equal(account.IDAccount, Column(read, "IDAccount"));
			Assert.Equal("acc-secret", Column(read, "Username"));
			// Without the key flag the lookup does not match the encrypted name and reports
			// ACCOUNTNOTFOUND.
			Assert.Equal(RESULT_STATE.ACCOUNTNOTFOUND, accounts.ReadAccountByUsername("acc-secret", false, null, ref read, "sp_read_AccountByUsername"));
			// A module from _db.NewModule(), on which OpenKey was not called, also fails even with
			// the key name, so the opened key works only through the module that opened it.
			Assert.Equal(RESULT_STATE.ACCOUNTNOTFOUND, _db.NewModule().Users.Accounts.Account.ReadAccountByUsername("acc-secret", true, "AccountsKey", ref read, "sp_read_AccountByUsername"));

			Assert.Equal(RESULT_STATE.FINISHED, accounts.WriteConsentConfirmationCode("consent-2", account.IDAccount, true, "AccountsKey"));
			// The consent code is stored encrypted with the same secret as the username.
			Assert.Equal("consent-2", _db.Scalar("SELECT pgp_sym_decrypt(ConsentConfirmationCode, 'accounts-secret') FROM Account WHERE IDAccount = " + account.IDAccount));
			Assert.Equal(RESULT_STATE.FINISHED, accounts.WriteRequestForNewPassword("reset-2", account.IDAccount, true, "AccountsKey"));
			string code;
			DateTime deadline;
			Assert.Equal(RESULT_STATE.FINISHED, accounts.ReadRequestForNewPassword(account.IDAccount, out code, out deadline, true, "AccountsKey"));
			Assert.Equal("reset-2", code);
			accounts.CloseKey("AccountsKey");
		}

		[Fact]
		public void RenameAProtectedAccount()
		{
			_db.Execute("INSERT INTO SymmetricKey (KeyName, Decryptor, Secret) VALUES ('RenameKey', 'RenameCert', pgp_sym_encrypt('rename-secret', 'cert-pw'))");
			AccountModule accounts = _micro.Users.Accounts.Account;
			accounts.OpenKey("RenameKey", "RenameCert", "cert-pw");
			Assert.Equal(RESULT_STATE.FINISHED, Create(new AccountAttributes { Username = "acc-taken", Password = "pw" }, "RenameKey"));
			AccountAttributes account = new AccountAttributes { Username = "acc-old", Password = "pw" };
			Assert.Equal(RESULT_STATE.FINISHED, Create(account, "RenameKey"));

			AccountData data = new AccountData(true);
			data.Attributes = data.Account;
			data.Account.IDAccount = account.IDAccount;
			data.Account.Username = "acc-new";
			data.Account.Password = "pw";
			List<MappedColumn> columns = Columns("IDAccount", "Username", "Password");
			// The update passes both flags as true together with the key name, so the new name is
			// stored encrypted.
			Assert.Equal(RESULT_STATE.FINISHED, accounts.UpdateObjectRequest(data, columns, "sp_update_Account", true, true, "RenameKey"));
			Assert.Equal("acc-new", _db.Scalar("SELECT pgp_sym_decrypt(Username, 'rename-secret') FROM Account WHERE IDAccount = " + account.IDAccount));
			BaseData read = null;
			Assert.Equal(RESULT_STATE.FINISHED, accounts.ReadAccountByUsername("acc-new", true, "RenameKey", ref read, "sp_read_AccountByUsername"));
			Assert.Equal(account.IDAccount, Column(read, "IDAccount"));
			// As with reads after create, the renamed account can be found only through the module
			// that opened the key.
			Assert.Equal(RESULT_STATE.ACCOUNTNOTFOUND, _db.NewModule().Users.Accounts.Account.ReadAccountByUsername("acc-new", true, "RenameKey", ref read, "sp_read_AccountByUsername"));

			data.Account.Username = "acc-taken";
			// The duplicate check also works between encrypted names: renaming to the existing
			// "acc-taken" is refused.
			Assert.Equal(RESULT_STATE.ACCOUNTALREADYEXIST, accounts.UpdateObjectRequest(data, columns, "sp_update_Account", true, true, "RenameKey"));
			accounts.CloseKey("RenameKey");
		}
	}
}
