/*
 * Lazily creates three component submodules, each built with the same root module, the first time
 * their properties are read. It then returns the cached instance on every later read until
 * ReleaseSubModuls drops the references.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    public class ComponentsModule : BaseModule
    {
        public ComponentsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region AssemblyRelatedEvidenceIntern
        #region SubModuls
        private Components.ComponentGroupModule _ComponentGroup;

        public Components.ComponentGroupModule ComponentGroup
        {
            get
            {
                // The null check means the submodule is constructed once and then reused until
                // ReleaseSubModuls clears the field.
                if (_ComponentGroup == null)
                    _ComponentGroup = new Components.ComponentGroupModule(_MicroCore);
                return _ComponentGroup;
            } // get
        } // ComponentGroup

        private Components.ComponentGroupNameModule _ComponentGroupName;

        public Components.ComponentGroupNameModule ComponentGroupName
        {
            get
            {
                if (_ComponentGroupName == null)
                    _ComponentGroupName = new Components.ComponentGroupNameModule(_MicroCore);
                return _ComponentGroupName;
            } // get
        } // ComponentGroupName

        private Components.ComponentOfProductModule _ComponentOfProduct;

        public Components.ComponentOfProductModule ComponentOfProduct
        {
            get
            {
                if (_ComponentOfProduct == null)
                    _ComponentOfProduct = new Components.ComponentOfProductModule(_MicroCore);
                return _ComponentOfProduct;
            } // get
        } // ComponentOfProduct
        #endregion
        #endregion

        /// <summary>
        /// Setting the fields to null only drops this module's references: the next property read
        /// builds a fresh submodule, while an instance a caller already holds remains usable.
        /// </summary>
        public void ReleaseSubModuls()
        {
            if (_ComponentGroup != null)
                _ComponentGroup = null;

            if (_ComponentGroupName != null)
                _ComponentGroupName = null;

            if (_ComponentOfProduct != null)
                _ComponentOfProduct = null;
        } // ReleaseSubModuls
    } // ComponentsModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
