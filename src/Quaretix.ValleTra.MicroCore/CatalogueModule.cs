/*
 * Groups eight catalogue submodules behind properties. Each property builds its module with the
 * shared _MicroCore on first access and then returns the same instance until ReleaseSubModuls
 * clears its field. All submodules therefore share one core, and callers never construct them
 * directly.
 */
using Quaretix.ValleTra.MicroCore.Catalogue;

namespace Quaretix.ValleTra.MicroCore
{
	/// <summary>
	/// Zakladni informace o Objektech z adresare Catalogue
	/// </summary>
	public class CatalogueModule : BaseModule
	{
        private ProductsModule _Products = null;
        private StoreroomModule _Storeroom = null;
        private URLReferenceModule _URLReference = null;
        private URLReferenceHolderModule _URLReferenceHolder = null;
        private LevelsModule _Levels = null;
        private PricesModule _Prices = null;
        private PropertiesModule _Properties = null;
        private ManufacturerModule _Manufacturer = null;

        /// <summary>
        /// The null check and the assignment run on every get. Only the first call after
        /// construction or after a release pays for creating the module.
        /// </summary>
        public ProductsModule Products { get { if (_Products == null) _Products = new ProductsModule(_MicroCore); return _Products; } }
        public StoreroomModule Storeroom { get { if (_Storeroom == null) _Storeroom = new StoreroomModule(_MicroCore); return _Storeroom; } }
        public URLReferenceModule URLReference { get { if (_URLReference == null) _URLReference = new URLReferenceModule(_MicroCore); return _URLReference; } }
        public URLReferenceHolderModule URLReferenceHolder { get { if (_URLReferenceHolder == null) _URLReferenceHolder = new URLReferenceHolderModule(_MicroCore); return _URLReferenceHolder; } }
        public LevelsModule Levels { get { if (_Levels == null) _Levels = new LevelsModule(_MicroCore); return _Levels; } }
        public PricesModule Prices { get { if (_Prices == null) _Prices = new PricesModule(_MicroCore); return _Prices; } }
        public PropertiesModule Properties { get { if (_Properties == null) _Properties = new PropertiesModule(_MicroCore); return _Properties; } }
        public ManufacturerModule Manufacturer { get { if (_Manufacturer == null) _Manufacturer = new ManufacturerModule(_MicroCore); return _Manufacturer; } }

        #region constructor
        public CatalogueModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }
        #endregion

        /// <summary>
        /// Sets all eight fields to null without disposing or notifying the modules. A caller that
        /// kept a reference still holds the old instance, while the next property access builds a
        /// new one.
        /// </summary>
        public void ReleaseSubModuls()
        {
            if (_Products != null) _Products = null;
            if (_Storeroom != null) _Storeroom = null;
            if (_URLReference != null) _URLReference = null;
            if (_URLReferenceHolder != null) _URLReferenceHolder = null;
            if (_Levels != null) _Levels = null;
            if (_Prices != null) _Prices = null;
            if (_Properties != null) _Properties = null;
            if (_Manufacturer != null) _Manufacturer = null;
        }
    }
}
