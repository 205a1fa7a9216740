using Quaretix.ValleTra.MicroCore.Users.Accounts;

namespace Quaretix.ValleTra.MicroCore.Users
{
    /// <summary>
    /// MicroCore subsystem modul pro praci s ucty
    /// </summary>
    public class AccountsModule:BaseModule
    {
        #region Privatni promenne
        /// <summary>
        /// Each submodule stays null until its property is first read, and becomes null again after
        /// ReleaseSubModuls.
        /// </summary>
        private AccountModule _Account;
        private AccountGroupModule _AccountGroup;
        private AccountRequestsModule _AccountRequests;
        private RoleModule _Role;
        private AccountGroupRequestsModule _AccountGroupRequests;
        private AccountPartnerModule _AccountPartner;
        #endregion

        #region Verejne property
        /// <summary>
        /// Subsystem modul pro praci s ucty
        /// </summary>
        public AccountModule Account
        {
            get
            {
                // On first read the module is built with this module's _MicroCore, and later reads
                // return that same object. Every property below follows this pattern.
                if (_Account == null) _Account = new AccountModule (_MicroCore);
                return _Account;
            }
        }
        /// <summary>
        /// Subsystem modul pro prci s ucnty skupin
        /// </summary>
        public AccountGroupModule AccountGroup
        {
            get
            {
                if (_AccountGroup == null) _AccountGroup = new AccountGroupModule (_MicroCore);
                return _AccountGroup;
            }
        }
        /// <summary>
        /// Subsystem modul pro praci s ucty
        /// </summary>
        public AccountRequestsModule AccountRequests
        {
            get
            {
                if (_AccountRequests == null) _AccountRequests = new AccountRequestsModule (_MicroCore);
                return _AccountRequests;
            }
        }
        /// <summary>
        /// Subsystem modul pro praci s role uzivatele
        /// </summary>
        public RoleModule Role
        {
            get
            {
                if (_Role == null) _Role = new RoleModule (_MicroCore);
                return _Role;
            }
        }
        /// <summary>
        /// Subsystem modul pro praci s ucty skupin
        /// </summary>
        public AccountGroupRequestsModule AccountGroupRequests
        {
            get
            {
                if (_AccountGroupRequests == null) _AccountGroupRequests = new AccountGroupRequestsModule (_MicroCore);
                return _AccountGroupRequests;
            }
        }
        /// <summary>
        /// Subsystem modul pro praci s ukoly prirazovanymi firme LANRALIX a jejim partnerskym teamum
        /// </summary>
        public AccountPartnerModule AccountPartner
        {
            get
            {
                // AccountPartner is created the same lazy way and gets the same _MicroCore as the
                // other submodules.
                if (_AccountPartner == null) _AccountPartner = new AccountPartnerModule (_MicroCore);
                return _AccountPartner;
            }
        }

        #endregion

        #region Konstruktory
        /// <summary>
        /// Defaultni konstuktor
        /// </summary>
        /// <param name="inMicroCoreModule"></param>
        public AccountsModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }
        #endregion

        #region Verejne metody
        /// <summary>
        /// Uvolneni vsech submodulu, ktere byly vytvoreny
        /// </summary>
        public void ReleaseSubModuls()
        {
            // This clears only the references held here. A caller that kept a submodule keeps
            // using its instance, and the next property read builds a new one. If nothing was
            // created, the call has no effect.
            if (_Account != null) _Account = null;
            if (_AccountGroup != null) _AccountGroup = null;
            if (_AccountRequests!=null) _AccountRequests = null;
            if (_Role!=null) _Role = null;
            if (_AccountGroupRequests!=null) _AccountGroupRequests = null;
            if (_AccountPartner!=null) _AccountPartner = null;
        }
        #endregion
    }
}
