/*
 * Groups four order-product submodules behind properties that create each one on first access.
 * Each property passes this module's _MicroCore to the submodule it creates and returns the same
 * instance on later reads. ReleaseSubModuls sets all four references to null, so the next access
 * to each property builds a new instance.
 */
using Quaretix.ValleTra.MicroCore.Orders.OrderProducts;

namespace Quaretix.ValleTra.MicroCore.Orders
{
    public class OrderProductsModule : BaseModule
    {
        /// <summary>
        /// Each field stays null until its property is first read.
        /// </summary>
        private OrderedProductModule _OrderedProduct;
        private OrderedProductBaseModule _OrderedProductBase;
        private ComponentOfOrderedProductModule _ComponentOfOrderedProduct;
		private DecidedProductPropertyModule _DecidedProductProperty;

        #region Constructor - destructor

        public OrderProductsModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }

        #endregion Constructor - destructor

        #region Modules methods

        /// <summary>
        /// Nothing is disposed here; the references are only cleared, and each one is created again
        /// the next time its property is read.
        /// </summary>
        public void ReleaseSubModuls()
        {
            if (_OrderedProduct != null)
                _OrderedProduct = null;

            if (_OrderedProductBase != null)
                _OrderedProductBase = null;

            if (_ComponentOfOrderedProduct != null)
                _ComponentOfOrderedProduct = null;

			if (_DecidedProductProperty != null)
				_DecidedProductProperty = null;
        }

        #endregion Modules methods

        #region Submoduls properties

        public OrderedProductModule OrderedProduct
        {
            get
            {
                // A null field means either no read yet or a release since the last read; in both
                // cases a new instance is created here.
                if (_OrderedProduct == null)
                    _OrderedProduct = new OrderedProductModule(_MicroCore);

                return _OrderedProduct;
            }
        }

        public OrderedProductBaseModule OrderedProductBase
        {
            get
            {
                if (_OrderedProductBase == null)
                    _OrderedProductBase = new OrderedProductBaseModule(_MicroCore);

                return _OrderedProductBase;
            }
        }

        public ComponentOfOrderedProductModule ComponentOfOrderedProduct
        {
            get
            {
                if (_ComponentOfOrderedProduct == null)
                    _ComponentOfOrderedProduct = new ComponentOfOrderedProductModule(_MicroCore);

                return _ComponentOfOrderedProduct;
            }
        }

		public DecidedProductPropertyModule DecidedProductProperty
		{
			get
			{
				if (_DecidedProductProperty == null)
					_DecidedProductProperty = new DecidedProductPropertyModule(_MicroCore);

				return _DecidedProductProperty;
			}
		}
		
		#endregion Submoduls properties
    }
}
