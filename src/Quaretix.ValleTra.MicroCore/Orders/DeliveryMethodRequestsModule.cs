namespace Quaretix.ValleTra.MicroCore.Orders
{
    /// <summary>
    /// Module for delivery-method requests. It reaches the shared MicroCore through BaseModule, as
    /// DeliveryMethodModule does.
    /// </summary>
    public class DeliveryMethodRequestsModule : BaseModule
    {
        #region Constructor - destructor

        /// <summary>
        /// The owning MicroCoreModule is passed to BaseModule, which gives the module its database
        /// and logging access.
        /// </summary>
        public DeliveryMethodRequestsModule(MicroCoreModule inMicroCoreModule)
            : base(inMicroCoreModule)
        {
        }

        #endregion Constructor - destructor

        #region MicroCore methods

        /// <summary>
        /// Adds the PostageInterval's lump price to the CountryReq
        /// that allows the delivery to the country.
        /// </summary>
        /// <returns>Returns result state of method.</returns>
        private int AddPostageIntervalLumpPriceToCountryReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        /// <summary>
        /// Adds the PackingInterval to the 
        /// DeliveryMethodReq thet is not yet 
        /// compatible with the Packing Interval.
        /// </summary>
        /// <returns>Returns result state of method.</returns>
        private int AddPackingIntervalToDeliveryMethodReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }
        
        /// <summary>
        /// Adds the WeightInterval's price to the CoutryReq that
        /// allows the delivery to the country.
        /// </summary>
        /// <returns>Returns result state of method</returns>
        private int AddWeightIntervalPriceToCountryReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        /// <summary>
        /// Adds the WeightInterval to the PostageInterval
        /// that is not yet compatible.
        /// </summary>
        /// <returns>Returns result state of method</returns>
        private int AddWeightIntervalToPostageIntervalReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        /// <summary>
        /// Assigns delivery method's "Packing VAT rate" to delivery method's "Packing VAT rate" if given
        /// </summary>
        private int AssignPackingVATRateToDeliMethodReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        private int ForbidDeliveryMethodToCountryReq(int inpCountryID, int inpDeliveryMethodID, int inpSessionID, ref string outAcceptInfo, ref string outRefusalReason)
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        /// <summary>
        /// Adds the PostageInterval to the DeliveryMethodReq thet is
        /// not yet compatible with the PostageInterval.
        /// </summary>
        /// <returns>Returns result state of method.</returns>
        private int AddPostageIntervalToDeliveryMethodReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        /// <summary>
        /// Creates and adds LanguageAttributes to CountryReq that does not 
        /// have any LanguageAttributes.
        /// </summary>
        /// <returns>Returns result state of method.</returns>
        public int AddLangAttrsToDeliveryMethodReq()
        {
            int rtRes = (int)ReturnStates.INITIALIZED;

            return rtRes;
        }

        #endregion MicroCore methods
    }
}
