/*
 * Declares a module on the shared root with six public request methods, named for assigning a VAT
 * rate, alternate, coupled and price-list products, and a default currency to a product. Each
 * takes no arguments and returns 0 with no other effect.
 */
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Catalogue.Products.Components;
using Quaretix.ValleTra.MicroCore.Users.Rights;
using Quaretix.ValleTra.MicroCore.Users.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    public class ProductAssignmentsModule : BaseModule
    {
        /// <summary>
        /// Passes the root module to BaseModule, as every other catalogue module does, which makes
        /// _MicroCore available to this class.
        /// </summary>
        public ProductAssignmentsModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }

        #region Product to other ISObjects
        public int AssignVATRateToProductRequest()
        {
            int lResult = 0;

            return lResult;
        }

        public int AssignAlternateProductToProductReq()
        {
            int lResult = 0;

            return lResult;
        }

        public int AssignAmountPriceListToProductReq()
        {
            int lResult = 0;

            return lResult;
        }

        public int AssignBuyingPriceListToProductReq()
        {
            int lResult = 0;

            return lResult;
        }

        public int AssignCoupledProductToProductReq()
        {
            int lResult = 0;

            return lResult;
        }

        public int AssignDefaultCurrencyToProductReq()
        {
            int lResult = 0;

            return lResult;
        }
        #endregion
    } // ProductAssignmentsModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
