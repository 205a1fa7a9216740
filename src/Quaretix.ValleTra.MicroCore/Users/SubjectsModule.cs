using Quaretix.ValleTra.MicroCore.Users.Subjects;

namespace Quaretix.ValleTra.MicroCore.Users
{
    /// <summary>
    /// MicroCore subsystem modul pro praci s subjekty
    /// </summary>
    public class SubjectsModule:BaseModule
    {
        #region Privatni promenne
        /// <summary>
        /// Each field stays null until its property is first read, and returns to null after
        /// ReleaseSubModuls.
        /// </summary>
        private AddressModule _Address;
        private AddressBasicRequestsModule _AddressBasicRequests;
        private CountryModule _Country;
        private CountryVATRateModule _CountryVATRate;
        private SubjectModule _Subject;
        private SubjectRequestsModule _SubjectRequests;
        private FirmModule _Firm;
        #endregion

        #region Verejne property
        /// <summary>
        /// Modul pro praci s adresama
        /// </summary>
        public AddressModule Address
        {
            get
            {
                // The first read creates the module with this module's _MicroCore. Later reads
                // return that instance, so any state it holds is shared by every caller of
                // Address.
                if (_Address == null) _Address = new AddressModule(_MicroCore);
                return _Address;
            }
        }
        /// <summary>
        /// Modul pro praci s basic requesty k adrese
        /// </summary>
        public AddressBasicRequestsModule AddressBasicRequests
        {
            get
            {
                if (_AddressBasicRequests == null) _AddressBasicRequests = new AddressBasicRequestsModule(_MicroCore);
                return _AddressBasicRequests;
            }
        }
        /// <summary>
        /// Modul pro praci se zeme
        /// </summary>
        public CountryModule Country
        {
            get
            {
                if (_Country == null) _Country = new CountryModule(_MicroCore);
                return _Country;
            }
        }
        /// <summary>
        /// Modul pro praci s firmami
        /// </summary>
        public FirmModule Firm
        {
            get
            {
                // Firm follows the same lazy pattern even though it is declared last among the
                // fields. ReleaseSubModuls clears it too.
                if (_Firm == null) _Firm = new FirmModule(_MicroCore);
                return _Firm;
            }
        }
        /// <summary>
        /// Modul pro praci s DPH zeme
        /// </summary>
        public CountryVATRateModule CountryVATRate
        {
            get
            {
                if (_CountryVATRate == null) _CountryVATRate = new CountryVATRateModule(_MicroCore);
                return _CountryVATRate;
            }
        }
        /// <summary>
        /// Modul pro praci se subjekty
        /// </summary>
        public SubjectModule Subject
        {
            get
            {
                if (_Subject == null) _Subject = new SubjectModule(_MicroCore);
                return _Subject;
            }
        }
        /// <summary>
        /// Modul pro praci s data requesty vzhledem k subjektu
        /// </summary>
        public SubjectRequestsModule SubjectRequests
        {
            get
            {
                if (_SubjectRequests == null) _SubjectRequests = new SubjectRequestsModule(_MicroCore);
                return _SubjectRequests;
            }
        }

        #endregion

        #region Konstruktory
        /// <summary>
        /// Defaultni konstuktor
        /// </summary>
        /// <param name="inMicroCoreModule"></param>
        public SubjectsModule(MicroCoreModule inMicroCoreModule)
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
            // Only drops the cached references. Submodules already handed out stay usable, and any
            // property read afterwards builds a new instance. Fields that were never created are
            // left as they are.
            if (_Address!=null) _Address = null;
            if (_AddressBasicRequests!=null) _AddressBasicRequests = null;
            if (_Country!=null) _Country = null;
            if (_CountryVATRate!=null) _CountryVATRate = null;
            if (_Subject!=null) _Subject = null;
            if (_SubjectRequests!=null) _SubjectRequests = null;
            if (_Firm != null) _Firm = null;
        }
        #endregion
    }
}
