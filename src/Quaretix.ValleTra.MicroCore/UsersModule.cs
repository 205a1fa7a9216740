/*
 * Groups the accounts, subjects, rights and logging submodules behind read-only properties. Each
 * submodule is created with the shared _MicroCore on first access and reused after that.
 * ReleaseSubModuls clears all four cached references without disposing them, so the next access
 * creates new instances.
 */
using Quaretix.ValleTra.MicroCore;

namespace Quaretix.ValleTra.MicroCore
{
	public class UsersModule :
		MicroCore.BaseModule
	{
		private Users.AccountsModule _Accounts = null;
		private Users.SubjectsModule _Subjects = null;
		private Users.RightsModule _Rights = null;
		private Users.LoggingModule _Logging = null;

		public Users.AccountsModule Accounts
		{
			get
			{
				if (_Accounts == null) _Accounts = new Users.AccountsModule(_MicroCore);
				return _Accounts;
			}
		}

		public Users.SubjectsModule Subjects
		{
			get
			{
				if (_Subjects == null) _Subjects = new Users.SubjectsModule(_MicroCore);
				return _Subjects;
			}
		}

		public Users.RightsModule Rights
		{
			get
			{
				if (_Rights == null) _Rights = new Users.RightsModule(_MicroCore);
				return _Rights;
			}
		}

		public Users.LoggingModule Logging
		{
			get
			{
				if (_Logging == null) _Logging = new Users.LoggingModule(_MicroCore);
				return _Logging;
			}
		}

		/// <summary>
		/// Základní konstruktor
		/// </summary>
		/// <param name="inMicroCoreModule">Instance MicroCoreModule</param>
		public UsersModule(MicroCoreModule inMicroCoreModule)
			: base(inMicroCoreModule)
		{
		}

		/// <summary>
		/// Clears the cached references only; instances already handed to callers keep working.
		/// </summary>
		public void ReleaseSubModuls()
		{
			if (_Accounts != null) _Accounts = null;
			if (_Subjects != null) _Subjects = null;
			if (_Rights != null) _Rights = null;
			if (_Logging != null) _Logging = null;
		}
	}
}
