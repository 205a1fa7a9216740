/*
 * Serves as the hub every module shares. It holds the database engine, log object and cache
 * manager given to its constructor, and creates each functional module lazily on first access,
 * passing itself so that all modules reach the same engine and logger. It also keeps a column
 * mapping store, the last error seen, a case-insensitive counted key lock table and an MD5 hashing
 * helper. The error logging overloads build one message from the exception and optional extra
 * text, record the exception as the last error, then write the message to the database-layer log.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Collections.Concurrent;

using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore
{ 
    /// <summary>
    /// Basic object mostly containing the other modules objects
    /// </summary>
    public class MicroCoreModule
    {
        public const int SESSION_TIMEOUT = 30;

        #region Instances of Main Modules
        /// <summary>
        /// The three infrastructure objects are set only in the constructor and exposed read-only;
        /// the modules below stay null until their property is first read.
        /// </summary>
        private CacheManager			    _CacheMod		    = null;
		private DBEngine				    _DBEngineMod	    = null;
		private LogObject							_LogObject          = null;

        private UsersModule					_Users		        = null;
        private BasesModule					_Bases	 	        = null;
		private CatalogueModule				_Catalogue	        = null;
        private OrdersModule                _Orders             = null;

		private GlobalSettingsModule		_GlobalSettings		= null;
		private LanguageModule				_Language			= null;
		private LoggedRequestModule			_LoggedRequest		= null;
	    private LangDependantModule			_LangDependant		= null;
        private CacheModule                 _Cache              = null;
        private LayoutModule                _Layout             = null;

        public CacheManager CacheMod
		{
			get {return _CacheMod;}
		}

		public DBEngine DBEngineMod
		{
			get {return _DBEngineMod;}
		}

		public LogObject LogObjectMod
		{
			get {return _LogObject;}
		}

        #endregion

        #region ColumnMapping
        ConcurrentDictionary<string, Dictionary<string, int>> _ColumnMapping = new ConcurrentDictionary<string, Dictionary<string, int>>();
        public ConcurrentDictionary<string, Dictionary<string, int>> ColumnMapping
        {
            get { return _ColumnMapping; }
        }

        public void ClearColumnMapping()
        {
            // A new dictionary is assigned instead of clearing the old one, so a reference
            // obtained earlier from ColumnMapping keeps the old entries and does not see additions
            // made after the reset.
            _ColumnMapping = new ConcurrentDictionary<string, Dictionary<string, int>>();
        }
        #endregion

        #region error reporting
        private string _LastError = string.Empty;
        private Exception _LastException = null;
        #endregion

        public MicroCoreModule(DBEngine inDBEngine, LogObject inLogModule, CacheManager inCache, Hashtable configTable)
        {
            _LogObject = inLogModule;
            _DBEngineMod = inDBEngine;
            _CacheMod = inCache;

            // The table must contain a "ConfigPath" entry: Hashtable returns null for a missing
            // key, and ToString on null throws, so construction fails.
            string ConfigPath = configTable["ConfigPath"].ToString();
        }

        /// <summary>
        /// Refreshes config data of this module from the configTable provided
        /// </summary>
        public void RefreshConfig(Hashtable configTable)
        {
        }

		public UsersModule Users
		{
			get
			{
				// The first read creates the module with this core and caches it; later reads
				// return the same instance until ReleaseSubModuls clears it.
				if (_Users == null) _Users = new UsersModule(this);
				return _Users;
			}
		}

		/// <summary>
		/// Creates MD5 hash from the input string
		/// </summary>
		/// <param name="inpPassword">(IN) Input string</param>
		/// <param name="outHash">(OUT) Resulting Md5 hash</param>
		/// <returns>RESULT_STATE</returns>
		public static RESULT_STATE CreateHashMD5(string inpPassword, ref string outHash)
		{
			//create byte arrays
			UnicodeEncoding UE = new UnicodeEncoding();
			byte[] hashValue;
			// UnicodeEncoding writes UTF-16 little-endian at two bytes per character, so "ab"
			// becomes four bytes; a null input throws here.
			byte[] messageBytes = UE.GetBytes(inpPassword);

			//create MD5 hash
			MD5 md5 = new MD5CryptoServiceProvider();
			// MD5 yields 16 bytes, which Base64 turns into a 24-character string ending in "==".
			hashValue = md5.ComputeHash(messageBytes);

			//take result and assign into output parameter
			outHash = Convert.ToBase64String(hashValue);

			// Returns FINISHED on every path that does not throw.
			return RESULT_STATE.FINISHED;
		}

        public BasesModule Bases
		{
			get
			{
				if (_Bases == null) _Bases = new BasesModule(this);
				return _Bases;
			}
		}

		public CatalogueModule Catalogue
		{
			get
			{
				if (_Catalogue == null) _Catalogue = new CatalogueModule(this);
				return _Catalogue;
			}
		}

		public OrdersModule Orders
		{
			get
			{
				if (_Orders == null) _Orders = new OrdersModule(this);
				return _Orders;
			}
		}

		public GlobalSettingsModule GlobalSettings
		{
			get
			{
                if (_GlobalSettings == null)  _GlobalSettings = new GlobalSettingsModule(this);
				return _GlobalSettings;
			}
		}

		public LanguageModule Language
		{
			get
			{
				if (_Language == null) _Language = new LanguageModule(this);
				return _Language;
			}
		}

		public LoggedRequestModule LoggedRequest
		{
			get
			{
				if (_LoggedRequest == null) _LoggedRequest = new LoggedRequestModule(this);
				return _LoggedRequest;
			}
		}

		public LangDependantModule LangDependant
		{
			get
			{
				if (_LangDependant == null) _LangDependant = new LangDependantModule(this);
				return _LangDependant;
			}
		}


        public CacheModule Cache
        {
            get
            {
                if (_Cache == null) _Cache = new CacheModule(this);
                return _Cache;
            }
        }

        public LayoutModule Layout
        {
            get
            {
                if (_Layout == null) _Layout = new LayoutModule(this);
                return _Layout;
            }
        }

        //------------------------------------------------------------
        //				D E S T R U C T O R
        //------------------------------------------------------------
        public void ReleaseSubModuls()
        {
              // Each field is set to null so the next property read builds a fresh instance; the
              // null checks do not change the outcome.
              if (_Users	!= null)_Users                 = null;
			  if (_Bases	!= null)_Bases                 = null;
			  if (_Catalogue!= null)_Catalogue             = null;
              if (_Orders   != null)_Orders                = null;
			  if (_GlobalSettings != null)_GlobalSettings  = null;
			  if (_Language != null)_Language              = null;
			  if (_LoggedRequest != null)_LoggedRequest    = null;
			  if (_LangDependant != null)_LangDependant    = null;
              if (_Cache != null) _Cache                   = null;
              if (_Layout != null) _Layout                 = null;
        }
        //---



        #region error reporting

        public string LastError
        {
            get { return _LastError; }
        }

        public Exception LastException
        {
            get { return _LastException; }
        }

        // Overloads of WriteError functions that log error in LogObject
        public void WriteError(Exception e)
        {
            // The default priority is TP_Normal; the async twin below awaits the matching async
            // overload in the same way.
            WriteError(e, (int)TracePrior.TP_Normal);
        }

        public async Task WriteErrorAsync(Exception e)
        {
            await WriteErrorAsync(e, (int)TracePrior.TP_Normal);
        }

        public void WriteError(Exception e, int Priority)
        {
            // The error is recorded before logging, so LastError and LastException are updated
            // even if the log write throws.
            SetLastError(e);

            // Message and source are joined with CRLF, so "Timeout" from source "System.Data"
            // becomes "Timeout\r\nSystem.Data"; the stack trace is passed separately.
            MessageLogRequest LogRequest = new MessageLogRequest(Priority, e.Message + "\r\n" + e.Source, e.StackTrace);
            LogRequest.LogFileID = LogFileIdentifier.DATABASELAYER;
            LogRequest.RequestType = LogRequestType.REQUEST_AND_SYSTEM;
            LogObjectMod.WriteMessage(LogRequest);
        }

        public async Task WriteErrorAsync(Exception e, int Priority)
        {
            SetLastError(e);

            MessageLogRequest LogRequest = new MessageLogRequest(Priority, e.Message + "\r\n" + e.Source, e.StackTrace);
            LogRequest.LogFileID = LogFileIdentifier.DATABASELAYER;
            LogRequest.RequestType = LogRequestType.REQUEST_AND_SYSTEM;
            await LogObjectMod.WriteMessageAsync(LogRequest);
        }

        public void WriteError(Exception e, int Priority, string Type)
        {
            SetLastError(e);

            // Type is appended as a third CRLF-separated line.
            MessageLogRequest LogRequest = new MessageLogRequest(Priority, e.Message + "\r\n" + e.Source + "\r\n" + Type, e.StackTrace);
            LogRequest.LogFileID = LogFileIdentifier.DATABASELAYER;
            LogRequest.RequestType = LogRequestType.REQUEST_AND_SYSTEM;
            LogObjectMod.WriteMessage(LogRequest);
        }

        public async Task WriteErrorAsync(Exception e, int Priority, string Type)
        {
            SetLastError(e);

            MessageLogRequest LogRequest = new MessageLogRequest(Priority, e.Message + "\r\n" + e.Source + "\r\n" + Type, e.StackTrace);
            LogRequest.LogFileID = LogFileIdentifier.DATABASELAYER;
            LogRequest.RequestType = LogRequestType.REQUEST_AND_SYSTEM;
            await LogObjectMod.WriteMessageAsync(LogRequest);
        }

        public void WriteError(Exception e, int Priority, string Type, string OtherInfo)
        {
            SetLastError(e);

            // OtherInfo becomes a fourth line after Type.
            MessageLogRequest LogRequest = new MessageLogRequest(Priority, e.Message + "\r\n" + e.Source + "\r\n" + Type + "\r\n" + OtherInfo, e.StackTrace);
            LogRequest.LogFileID = LogFileIdentifier.DATABASELAYER;
            LogRequest.RequestType = LogRequestType.REQUEST_AND_SYSTEM;
            LogObjectMod.WriteMessage(LogRequest);
        }

        public async Task WriteErrorAsync(Exception e, int Priority, string Type, string OtherInfo)
        {
            SetLastError(e);

            MessageLogRequest LogRequest = new MessageLogRequest(Priority, e.Message + "\r\n" + e.Source + "\r\n" + Type + "\r\n" + OtherInfo, e.StackTrace);
            LogRequest.LogFileID = LogFileIdentifier.DATABASELAYER;
            LogRequest.RequestType = LogRequestType.REQUEST_AND_SYSTEM;
            await LogObjectMod.WriteMessageAsync(LogRequest);
        }

        /// <summary>
        /// Only the most recent exception is kept; each call overwrites both fields.
        /// </summary>
        public void SetLastError(Exception e)
        {
            _LastError = e.Message;
            _LastException = e;
        }
        #endregion


        #region Lock Keys

        public void LockKey(string keyName)
        {
            // The table is created on the first lock, and keys are uppercased so "abc" and "ABC"
            // share one counter.
            if (_lockedKeys == null) _lockedKeys = new Dictionary<string, int>();
            // Locks are counted: locking "a" twice leaves "A" at 2.
            if (!_lockedKeys.ContainsKey(keyName.ToUpper())) _lockedKeys.Add(keyName.ToUpper(), 1);
            else
            {
                int count = _lockedKeys[keyName.ToUpper()];
                count++;
                _lockedKeys[keyName.ToUpper()] = count;
            }
        }

        public void UnlockKey(string keyName)
        {
            if (_lockedKeys != null)
            {
                if (_lockedKeys.ContainsKey(keyName.ToUpper()))
                {
                    int count = _lockedKeys[keyName.ToUpper()];
                    count--;
                    // Each unlock decrements the count, and the key is removed once it reaches
                    // zero, so after two locks and two unlocks IsLockedKey returns false.
                    // Unlocking a key that was never locked does nothing.
                    if (count > 0) _lockedKeys[keyName.ToUpper()] = count;
                    else _lockedKeys.Remove(keyName.ToUpper());
                }
            }
        }

        public bool IsLockedKey(string keyName)
        {
            if (_lockedKeys == null) return false;
            // A key counts as locked while it has an entry; a null name throws from ToUpper in all
            // three lock methods.
            return _lockedKeys.ContainsKey(keyName.ToUpper());
        }

        private Dictionary<string, int> _lockedKeys = null;

        #endregion

    }
}
