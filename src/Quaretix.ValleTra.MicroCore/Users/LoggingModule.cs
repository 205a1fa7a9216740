using Quaretix.ValleTra.MicroCore.Users.Logging;

namespace Quaretix.ValleTra.MicroCore.Users
{
    /// <summary>
    /// MicroCore subsystem modul pro praci se session
    /// </summary>
    public class LoggingModule:BaseModule
    {
        #region Privatni promenne
        /// <summary>
        /// Each field is created on first read of its property and cleared again by
        /// ReleaseSubModuls.
        /// </summary>
        private UserLoginModule _UserLogin;
        private UserLogoutModule _UserLogout;
        private SessionModule _Session;
        #endregion

        #region Verejne property

        /// <summary>
        /// Subsystem modul pro zaznamenavani psani o prihlaseni
        /// </summary>
        public UserLoginModule UserLogin
        {
            get
            {
                // Built once with this module's _MicroCore. Later reads return the same instance,
                // so every caller shares it.
                if (_UserLogin == null) _UserLogin = new UserLoginModule (_MicroCore);
                return _UserLogin;
            }
        }
        /// <summary>
        /// Subsystem modul pro zaznamenani ukonceni session
        /// </summary>
        public UserLogoutModule UserLogout
        {
            get
            {
                if (_UserLogout == null) _UserLogout = new UserLogoutModule (_MicroCore);
                return _UserLogout;
            }
        }
        /// <summary>
        /// Subsystem modul oparatv se SessionTable
        /// </summary>
        public SessionModule Session
        {
            get
            {
                if (_Session == null) _Session = new SessionModule (_MicroCore);
                return _Session;
            }
        }

        #endregion

        #region Konstruktory
        /// <summary>
        /// Defaultni konstuktor
        /// </summary>
        /// <param name="inMicroCoreModule"></param>
        public LoggingModule(MicroCoreModule inMicroCoreModule)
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
            // Drops only the references held here. The next read of UserLogin, UserLogout or
            // Session creates a fresh module, while callers that still hold an old one keep it.
            if (_UserLogin != null) _UserLogin = null;
            if (_UserLogout!=null) _UserLogout=null;
            if (_Session!=null) _Session = null;
        }
        #endregion
    }
}
