/*
 * Declares a module on the shared MicroCore root whose private methods, named for including or
 * excluding products, components, accounts and account groups in discount requests and for
 * assigning a discount to a level, each return 0 without reading their arguments or touching the
 * database.
 */
using System.Data.SqlClient;
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.MicroCore.Users.Rights;

using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Users.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
    public class DiscountRequestsModule : BaseModule
    {
        /// <summary>
        /// Hands the root module to BaseModule, which is how this module and its siblings get the
        /// _MicroCore member they use to reach the database and logging.
        /// </summary>
        public DiscountRequestsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region AssignProductToDiscountStateEvidence
        private int IncludeComponentOfProductToDiscountReq()
        {
            int lResult = 0;

            return lResult;
        } // IncludeComponentOfProductToDiscountReq

        private int ExcludeComponentOfProductFromDiscountReq()
        {
            int lResult = 0;

            return lResult;
        } // ExcludeComponentOfProductFromDiscountReq

        private int IncludeAccountGroupToDiscountReq()
        {
            int lResult = 0;

            return lResult;
        } // IncludeAccountGroupToDiscountReq

        private int ExcludeAccountGroupFromDiscountReq()
        {
            int lResult = 0;

            return lResult;
        } // ExcludeAccountGroupFromDiscountReq

        /// <summary>
        /// The account and discount IDs are accepted but not read, so callers get 0 whatever they
        /// pass.
        /// </summary>
        private int IncludeAccountToDiscountRequest(int inpAccountID, int inpDiscountID)
        {
            int lResult = 0;

            return lResult;
        } // IncludeAccountToDiscountRequest

        private int ExcludeAccountFromDiscountRequest()
        {
            int lResult = 0;

            return lResult;
        } // ExcludeAccountFromDiscountRequest

        private int IncludeProductToDiscountRequest()
        {
            int lResult = 0;

            return lResult;
        } // IncludeProductToDiscountRequest

        private int ExcludeProductFromDiscountRequest()
        {
            int lResult = 0;

            return lResult;
        } // ExcludeProductFromDiscountRequest
        #endregion

        #region DiscountLevelEvidence
        /// <summary>
        /// outRefusalReason is never assigned here, so a caller reading it afterwards sees the
        /// value it passed in.
        /// </summary>
        private int AssignDiscountToLevelRequest(int inpDiscountID, int inpLevelID, int inpSessionID, ref string outRefusalReason)
        {
            int lResult = 0;

            return lResult;
        } // AssignDiscountToLevelRequest
        #endregion
    } // DiscountRequestsModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
