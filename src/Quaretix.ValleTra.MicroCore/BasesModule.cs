/*
 * Groups five submodules behind properties. On first access each property builds its module with
 * the shared _MicroCore and then keeps returning that same instance. ReleaseSubModuls drops all
 * five references, so the next access builds a fresh module.
 */
using Quaretix.ValleTra.MicroCore.Bases;

namespace Quaretix.ValleTra.MicroCore
{
	/// <summary>
	/// Zakladni informace o isObject
	/// </summary>
	public class BasesModule : BaseModule
	{
        private ISObjectTypeModule _ISObjectType = null;
        private NestModule _Nest = null;
        private BaseModule _BaseModule = null;
        private ListModule _List = null;
        private ISObjectModule _ISObject = null;
        public ISObjectTypeModule ISObjectType { get { if (_ISObjectType == null) _ISObjectType = new ISObjectTypeModule(_MicroCore); return _ISObjectType; } }
        /// <summary>
        /// This builds a separate BaseModule instance; it is not this object, even though
        /// BasesModule itself derives from BaseModule.
        /// </summary>
        public BaseModule BaseModule { get { if (_BaseModule == null) _BaseModule = new BaseModule(_MicroCore); return _BaseModule; } }
        public NestModule Nest { get { if (_Nest == null) _Nest = new NestModule(_MicroCore); return _Nest; } }
        public ListModule List { get { if (_List == null) _List = new ListModule(_MicroCore); return _List; } }
        public ISObjectModule ISObject { get { if (_ISObject == null) _ISObject = new ISObjectModule(_MicroCore); return _ISObject; } }
        #region constructor
        public BasesModule(MicroCoreModule inMicroCoreModule)
			: base(inMicroCoreModule)
		{
		}
		#endregion

        /// <summary>
        /// Only the cached fields are cleared. Nothing is disposed, and a caller still holding an
        /// old submodule keeps using it.
        /// </summary>
        public void ReleaseSubModuls()
        {
            if (_ISObjectType != null) _ISObjectType = null;
            if (_Nest != null) _Nest = null;
            if (_List != null) _List = null;
            if (_ISObject != null) _ISObject = null;
            _BaseModule = null;
        }

    }
}
