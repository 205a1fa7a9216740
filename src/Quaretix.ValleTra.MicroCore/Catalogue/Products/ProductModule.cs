/*
 * Handles product requests that pass a rights check before acting: adding a URL reference, adding
 * a price, and reading a product's price for the session's account. Each Request method gets the
 * function class and right type from its SupplyFCID and SupplyRT helpers and calls
 * RightsChecking.CheckRights with the session. It acts only when the allowed flag comes back as 1.
 * It then builds and stores a LoggedRequest whether or not access was granted. Price reading
 * resolves the account from the session and the price list from account and product. It then sums
 * the product's price with the prices of the chosen components. ReadProductByCatalogueNumber loads
 * one product row into a BaseData object through a procedure named by the caller.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Bases;
using Quaretix.ValleTra.MicroCore.Users.Rights;
using Quaretix.ValleTra.MicroCore.Users.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    /// <summary>
    /// Zprostøedkovává správu produktù na úrovni databáze. Nejde o bìžné uživatelské operace ale o operace
    /// na úrovni PL (spouštìjí se v rámci podrozhraní)
    /// </summary>
    public class ProductModule : BaseModule
    {
        public ProductModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region ProductEvidence
        #region URLReferenceEvidence
        private int AddURLReferenceToProductRequest(int inpProductID, int inpSessionID, URLReference inpURLReference, ref string outRefusalReason, ref int outURLReferenceID)
        {
            short lAllowed = 0;
            int lResult = 0;

            int lFCID = 0;
            short lRightType = 0;

            LoggedRequest lLoggedRequest = new LoggedRequest();

            // lObjectID stays 0, so this rights check receives object ID 0. By contrast,
            // AssignComponentToAssemblyReq passes the product's IS object ID.
            int lObjectID = 0;

            AddURLReferenceToProductSupplyFCID(ref lFCID);
            AddURLReferenceToProductSupplyRT(ref lRightType);
            _MicroCore.Users.Rights.RightsChecking.CheckRights(lFCID, lObjectID, lRightType, inpSessionID, ref outRefusalReason, ref lAllowed);
            if (lAllowed == 1)
            {
                // outURLReferenceID is written only on this path. When the request is refused, the
                // log entry below gets the caller's original value.
                AddURLReferenceToProduct(inpProductID, inpURLReference, ref outURLReferenceID);
            } // if
            AddURLReferenceToProductLogEntry(inpProductID, outRefusalReason, outURLReferenceID, ref lLoggedRequest);
            _MicroCore.LoggedRequest.StoreLoggedRequestData(lLoggedRequest);

            return lResult;
        } // AddURLReferenceToProductRequest

        private int AddURLReferenceToProductSupplyFCID(ref int outFunctionClassID)
        {
            int lResult = 0;

            return lResult;
        } // AddURLReferenceToProductSupplyFCID

        private int AddURLReferenceToProductSupplyRT(ref short outRightType)
        {
            int lResult = 0;

            return lResult;
        } // AddURLReferenceToProductSupplyRT

        private int AddURLReferenceToProduct(int inpProductID, URLReference inpURLReference, ref int outURLReferenceID)
        {
            int lResult = 0;

            int lHolderID = 0;
            // The product's URL references belong to a separate holder, so the product ID is first
            // turned into that holder's ID. The reference is then added to the holder, and 0 is
            // passed on if the lookup sets nothing.
            _MicroCore.Catalogue.Products.ProductIDReading.ReadProductURLReferenceHolderID(inpProductID, ref lHolderID);
            _MicroCore.Catalogue.URLReferenceHolder.AddURLReferToURLReferenceHolder(inpURLReference, lHolderID, ref outURLReferenceID);

            return lResult;
        } // AddURLReferenceToProduct

        private int AddURLReferenceToProductLogEntry(int inpProductID, string inpRefusalReason, int inpURLReferenceID, ref LoggedRequest outLoggedRequest)
        {
            int lResult = 0;

            return lResult;
        } // AddURLReferenceToProductLogEntry
        #endregion

        #region PriceAndCurrencyEvidence
        public int AddPriceToProductRequest(int inpCurrencyID, Quaretix.ValleTra.MicroCore.Catalogue.Prices.PriceAttributes inpPrice, int inpPriceListID, int inpProductID, int inpSessionID, ref int outPriceID, ref string outRefusalReason)
        {
            LoggedRequest lLoggedRequest = new LoggedRequest();
            short lAllowed = 0;
            short lRightType = 0;
            int lFCID = 0;
            int lObjectID = 0;
            int lResult = 0;

            AddPriceToProductSupplyFCID(ref lFCID);
            AddPriceToProductSupplyRT(ref lRightType);
            _MicroCore.Users.Rights.RightsChecking.CheckRights(lFCID, lObjectID, lRightType, inpSessionID, ref outRefusalReason, ref lAllowed);
            if (lAllowed == 1)
            {
                // Unlike the other requests here, this one returns the action's result code. A
                // refused request returns 0, and an allowed one returns StorePrice's FINISHED or
                // SQL_QUERY_ERROR.
                lResult = AddPriceToProduct(inpCurrencyID, inpPrice, inpPriceListID, inpProductID, ref outPriceID);
            } // if
            AddPriceToProductLogEntry(inpCurrencyID, inpPriceListID, inpProductID, outRefusalReason, ref lLoggedRequest);
            _MicroCore.LoggedRequest.StoreLoggedRequestData(lLoggedRequest);

            return lResult;
        } // AddPriceToProductRequest

        private int AddPriceToProductSupplyFCID(ref int outFunctionClassID)
        {
            int lResult = 0;

            return lResult;
        } // AddPriceToProductSupplyFCID

        private int AddPriceToProductSupplyRT(ref short outRightType)
        {
            int lResult = 0;

            return lResult;
        } // AddPriceToProductSupplyRT

        private int AddPriceToProduct(int inpCurrencyID, Quaretix.ValleTra.MicroCore.Catalogue.Prices.PriceAttributes inpPrice, int inpPriceListID, int inpProductID, ref int outPriceID)
        {
            int lResult = 0;

            // Storage is delegated entirely to the price module, and its result code and new price
            // ID are passed back unchanged.
            lResult = _MicroCore.Catalogue.Prices.Price.StorePrice(inpCurrencyID, inpPrice, inpPriceListID, inpProductID, ref outPriceID);

            return lResult;
        } // AddPriceToProduct

        private int AddPriceToProductLogEntry(int inpCurrencyID, int inpPriceListID, int inpProductID, string inpRefusalReason, ref LoggedRequest outLoggedRequest)
        {
            int lResult = 0;

            return lResult;
        } // AddPriceToProductLogEntry

        public int ReadProductPriceRequest(ArrayList inpCompOfProductChosenIDList, int inpCurrencyID, int inpProductID, int inpSessionID, ref short outPriceListType, ref double outPriceValue, ref string outRefusalReason)
        {
            short lAllowed = 0;
            int lResult = 0;

            LoggedRequest lLoggedRequest = new LoggedRequest();

            int lFCID = 0;
            short lRightType = 0;

            int lAccountID = 0;
            int lPriceListID = 0;

            int lObjectID = 0;

            ReadProductPriceSupplyFCID(ref lFCID);
            ReadProductPriceSupplyRT(ref lRightType);
            _MicroCore.Users.Rights.RightsChecking.CheckRights(lFCID, lObjectID, lRightType, inpSessionID, ref outRefusalReason, ref lAllowed);
            if (lAllowed == 1)
            {
                // The price is read for the account that owns the session, not for a
                // caller-supplied account. The result codes of this lookup and of the price-list
                // lookup are ignored, so a failed lookup leaves lAccountID or lPriceListID at 0.
                // The price is then read with those values.
                _MicroCore.Users.Logging.Session.ReadSessionOwnerAccountID(inpSessionID, ref lAccountID);

                // Besides the price-list ID, this call sets outPriceListType, so the caller gets
                // the list's type even though the returned code reflects only ReadProductPrice.
                _MicroCore.Catalogue.Prices.PriceList.ReadPriceListIDForAccountAndProduct(lAccountID, inpProductID, ref lPriceListID, ref outPriceListType);

                lResult = ReadProductPrice(lAccountID, inpCompOfProductChosenIDList, inpCurrencyID, lPriceListID, inpProductID, ref outPriceValue);
            } // if

            // Logging runs on both branches. When the rights check refuses, lResult stays 0 and
            // outPriceValue keeps the caller's value.
            ReadProductPriceLogEntry(inpProductID, outRefusalReason, inpSessionID, ref lLoggedRequest);

            _MicroCore.LoggedRequest.StoreLoggedRequestData(lLoggedRequest);

            return lResult;
        } // ReadProductPriceRequest

        private int ReadProductPriceSupplyFCID(ref int outFunctionClassID)
        {
            int lResult = 0;

            return lResult;
        } // ReadProductPriceSupplyFCID

        private int ReadProductPriceSupplyRT(ref short outRightType)
        {
            int lResult = 0;

            return lResult;
        } // ReadProductPriceSupplyRT

        private int ReadProductPrice(int inpAccountID, ArrayList inpCompOfProductChosenIDList, int inpCurrencyID, int inpPriceListID, int inpProductID, ref double outPriceValue)
        {
            int lResult = 0;
            int lCompOfProductID = 0;
            int lComponentProductID = 0;
            double lComponentPrice = 0;

            // The product's own price is read first into outPriceValue. If no row matches, the
            // caller's starting value stays there and component prices are added on top of it.
            // Example: base price 100.0 and two chosen components priced 20.0 and 5.0 give 125.0.
            lResult = _MicroCore.Catalogue.Prices.Price.ReadPrice(inpCurrencyID, inpPriceListID, inpProductID, ref outPriceValue);
            // each chosen component adds the price of its product in the same currency and price list
            while (lResult == (int)RESULT_STATE.FINISHED && inpCompOfProductChosenIDList.Count > 0)
            {
                // The loop ends when a read fails or when the list's Count reaches 0. It therefore
                // finishes only if ListRead takes the entry it reads out of the list, which is the
                // caller's own list object.
                _MicroCore.Bases.List.ListRead(inpCompOfProductChosenIDList, ref lCompOfProductID);
                // Reset for each component, so that a component whose price read finds no row or
                // throws adds 0 rather than the previous component's price.
                lComponentPrice = 0;
                lResult = _MicroCore.Catalogue.Products.Components.ComponentOfProduct.ReadCompOfProductProductID(lCompOfProductID, ref lComponentProductID);
                if (lResult == (int)RESULT_STATE.FINISHED)
                    lResult = _MicroCore.Catalogue.Prices.Price.ReadPrice(inpCurrencyID, inpPriceListID, lComponentProductID, ref lComponentPrice);
                // Runs even after a failed read, adding 0 in that case. The failing code then
                // stops the loop and becomes the method's result.
                AddTheReadPriceToTotalPrice(lComponentPrice, ref outPriceValue);
            } // while

            return lResult;
        } // ReadProductPrice

        private int AddTheReadPriceToTotalPrice(double inpPriceValue, ref double outPriceValue)
        {
            int lResult = 0;

            // Plain double addition with no rounding, so a total of many components carries the
            // usual binary floating-point error.
            outPriceValue = outPriceValue + inpPriceValue;

            return lResult;
        } // AddTheReadPriceToTotalPrice

        private int ReadProductPriceLogEntry(int inpProductID, string inpRefusalReason, int inpSessionID, ref LoggedRequest outLoggedRequest)
        {
            int lResult = 0;

            return lResult;
        } // ReadProductPriceLogEntry
        #endregion

        #region URLReferenceAndLangAttributeEvidence
        public int ReadProductURLReferencesRequest()
        {
            int lResult = 0;

            return lResult;
        } // ReadProductURLReferencesRequest

        public int AddLangAttrsToProductRequest()
        {
            int lResult = 0;

            return lResult;
        } // AddLangAttrsToProductRequest

        public int RemoveLangAttrsFromProductRequest()
        {
            int lResult = 0;

            return lResult;
        } // RemoveLangAttrsFromProductRequest
        #endregion

        #region PriceReading
        public int ReadDefaultPriceListForProduct(int inpProductID, ref int outPriceListID, ref short outPriceListType)
        {
            int lResult = 0;

            // The price list comes from the product's stored end price list. The type is then set
            // to default_end whether or not that lookup succeeded, and only the lookup's code is
            // returned.
            lResult = _MicroCore.Catalogue.Products.ProductIDReading.ReadProductEndPriceListID(inpProductID, ref outPriceListID);
            ReadDefPriceListForProductSupplyDEPL(ref outPriceListType);

            return lResult;
        } // ReadDefaultPriceListForProduct

        private int ReadDefPriceListForProductSupplyDEPL(ref short outPriceListType)
        {
            int lResult = 0;

            outPriceListType = (short)Quaretix.ValleTra.MicroCore.Catalogue.Prices.EnumPriceListType.default_end;

            return lResult;
        } // ReadDefPriceListForProductSupplyDEPL

        private int ReadDefPriceListForProductSupplyDBPL(ref short outPriceListType)
        {
            int lResult = 0;

            return lResult;
        } // ReadDefPriceListForProductSupplyDBPL

        private int ReadDefPriceListForProductSupplyREPL(ref short outPriceListType)
        {
            int lResult = 0;

            return lResult;
        } // ReadDefPriceListForProductSupplyREPL
        #endregion

        #region INTERNAL FUNCTIONS

        public RESULT_STATE ReadProductByCatalogueNumber(string inpCatalogueNumber,
                                                         ref BaseData outProductData,
                                                         string ProcedureName)
        {
            // INITIALIZED never survives to the return. Every path replaces it with the code from
            // AssignObjectSQLData, or with PRODUCTNOTFOUND or SQL_QUERY_ERROR.
            RESULT_STATE lResult = RESULT_STATE.INITIALIZED;
            SqlParameter[] lParameters;
            lParameters = new SqlParameter[1];

            // The catalogue number is bound as a fixed-length ANSI string. The stored procedure to
            // run is chosen by the caller through ProcedureName.
            lParameters[0] = new SqlParameter("@cataloguenumber", System.Data.DbType.AnsiStringFixedLength);
            lParameters[0].Value = inpCatalogueNumber;

            SqlDataReader lReader = null;
            try
            {
                lReader = _MicroCore.DBEngineMod.ExecuteReader(ProcedureName, lParameters);
                if (lReader.Read())
                {
                    // Only the first row is used. The column mapping is built only when the data
                    // was assigned with FINISHED, and it is passed the lower-cased procedure name.
                    lResult = AssignObjectSQLData(ref outProductData, lReader);
                    if (lResult == RESULT_STATE.FINISHED)
                        CreateColumnMapping(lReader, ref outProductData.Data.ColumnMapping, ProcedureName.ToLower());
                }
                else
                {
                    lResult = RESULT_STATE.PRODUCTNOTFOUND;
                    // The early return still runs the finally block, so the reader is closed on
                    // this path too.
                    return lResult;
                }
            }
            catch (Exception ex)
            {
                // Errors here go through the root module's WriteError instead of the
                // MessageLogRequest pattern used by the other database methods in the catalogue.
                _MicroCore.WriteError(ex, (int)TracePrior.TP_Normal);
                lResult = RESULT_STATE.SQL_QUERY_ERROR;
            }
            finally
            {
                // lReader stays null when ExecuteReader itself throws, so the check keeps Close
                // from being called on a reader that was never obtained.
                if (lReader != null)
                    lReader.Close();
            }

            return lResult;
        }


        #endregion
        #endregion
    } // ProductModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
