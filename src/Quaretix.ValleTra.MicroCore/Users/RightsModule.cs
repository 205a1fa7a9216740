/*
 * Groups the rights submodules for function classes, rights checking, rights to IS objects and
 * rights holders. Each property creates its submodule the first time it is read, passing the
 * shared MicroCore module. Later reads return the same instance until ReleaseSubModuls clears the
 * field. No submodule is built until it is actually used.
 */
using Quaretix.ValleTra.MicroCore.Users.Rights;

namespace Quaretix.ValleTra.MicroCore.Users
{
    /// <summary>
    /// MicroCore subsystem modul pro praci s pravy
    /// </summary>
    public class RightsModule:BaseModule
    {
        #region Privatni promenne
        private FunctionClassModule _FunctionClass;
        private RightsCheckingModule _RightsChecking;
        private RightsToISObjectModule _RightsToISObject;
        private RightsHolderModule _RightsHolder;
        #endregion

        #region Verejne property
        public FunctionClassModule FunctionClass
        {
            get
            {
                // The first read builds the submodule, and the field then caches it. After
                // ReleaseSubModuls this runs again and returns a new instance.
                if (_FunctionClass == null) _FunctionClass = new FunctionClassModule (_MicroCore);
                return _FunctionClass;
            }
        }
        public RightsCheckingModule RightsChecking
        {
            get
            {
                if (_RightsChecking == null) _RightsChecking = new RightsCheckingModule (_MicroCore);
                return _RightsChecking;
            }
        }
        public RightsToISObjectModule RightsToISObject
        {
            get
            {
                if (_RightsToISObject == null) _RightsToISObject = new RightsToISObjectModule (_MicroCore);
                return _RightsToISObject;
            }
        }
        public RightsHolderModule RightsHolder
        {
            get
            {
                if (_RightsHolder == null) _RightsHolder = new RightsHolderModule (_MicroCore);
                return _RightsHolder;
            }
        }
        #endregion

        #region Konstruktory
        /// <summary>
        /// Defaultni konstuktor
        /// </summary>
        /// <param name="inMicroCoreModule"></param>
        public RightsModule(MicroCoreModule inMicroCoreModule)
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
            // Clearing the fields only drops this module's references. Callers that kept an
            // earlier submodule go on using that old object, while the properties build new ones
            // on the next read.
            if (_FunctionClass!=null) _FunctionClass = null;
            if (_RightsChecking!=null) _RightsChecking = null;
            if (_RightsToISObject!=null) _RightsToISObject = null;
            if (_RightsHolder!=null) _RightsHolder = null;
        }
        #endregion
    }
}
