/*
 * Defines the catalogue's price record and a module that writes and reads single price values
 * through stored procedures. StorePrice sends a value with its currency, price list and product
 * IDs to sp_create_Price and hands back the new key. ReadPrice delegates to GetPrice, which looks
 * the value up by the same three IDs through sp_read_Price. Both database calls go through the
 * root module's DBEngineMod. On any exception they write a catalogue log message through
 * LogObjectMod and return SQL_QUERY_ERROR instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;
using Quaretix.ValleTra.MicroCore.Users.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
    /// <summary>
    /// ! Reprezentuje prvek Ceny v datovém modelu Katalogu
    /// </summary>
    [Serializable]
    public class PriceAttributes : BaseAttributes
    {
        /// <summary>
        /// The key accessors map BaseAttributes' generic primary key onto IDPrice.
        /// </summary>
        public override int GetPrimaryKey()
        {
            return IDPrice;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDPrice = Value;
        } // SetPrimaryKey

        /// <summary>
        /// Every numeric field starts at int.MinValue, and the double fields hold it as
        /// -2147483648. That keeps a never-filled field distinct from a real zero price or amount.
        /// </summary>
        public int IDPrice = int.MinValue;
        public double Value = int.MinValue;
        public double ValueWithVat = int.MinValue;
        public int IDCurrency = int.MinValue;
        public int IDProduct = int.MinValue;
        public int IDPriceList = int.MinValue;
        public double MinAmount = int.MinValue;
    } // PriceAttributes

    /// <summary>
    /// Zprostøedkovává správu cen na úrovni databáze. Nejde o bìžné uživatelské operace ale o operace
    /// na úrovni PL (spouštìjí se v rámci podrozhraní)
    /// </summary>
    public class PriceModule : BaseModule
    {
        public PriceModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region PriceEvidence
        /// <summary>
        /// Uloží cenu na pøíslušné místo v hierarchii
        /// </summary>
        public int StorePrice(int inpCurrencyID, PriceAttributes inpPrice, int inpPriceListID, int inpProductID, ref int outPriceID)
        {
            int lResult = 0;

            // Only inpPrice.Value is sent. ValueWithVat, MinAmount and the ID fields of inpPrice
            // are not read, and the currency, price list and product come from the separate
            // arguments instead.
            SqlParameter[] lParameters;
            lParameters = new SqlParameter[4];

            lParameters[0] = new SqlParameter("@value", DbType.Double);
            lParameters[0].Value = inpPrice.Value;

            lParameters[1] = new SqlParameter("@ID_currency", DbType.Int32);
            lParameters[1].Value = inpCurrencyID;

            lParameters[2] = new SqlParameter("@ID_price_list", DbType.Int32);
            lParameters[2].Value = inpPriceListID;

            lParameters[3] = new SqlParameter("@ID_product", DbType.Int32);
            lParameters[3].Value = inpProductID;

            try
            {
                // The scalar is unboxed straight to int. A null result or a value of another
                // numeric type throws, is caught below, and leaves outPriceID as the caller passed
                // it.
                outPriceID = (int)_MicroCore.DBEngineMod.ExecuteScalar("sp_create_Price", lParameters);
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown: the exception's source and message
                // become the log entry. The caller learns of the failure only through the returned
                // SQL_QUERY_ERROR code.
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // StorePrice

        /// <summary>
        /// Pøeète pøíslušnou hodnotu z databáze pro zadané parametry
        /// </summary>
        public int ReadPrice(int inpCurrencyID, int inpPriceListID, int inpProductID, ref double outPriceValue)
        {
            int lResult = 0;

            // Passes straight through to GetPrice, so GetPrice's result codes apply here. So does
            // its rule that outPriceValue is left untouched when no row matches.
            lResult = GetPrice(inpCurrencyID, inpPriceListID, inpProductID, ref outPriceValue);

            return lResult;
        } // ReadPrice
        #endregion

        #region DatabaseSpecific
        /// <summary>
        /// Pøeète informace o ceně na úrovni databáze. Implementovanž na éúrovni specifické pro typ databáze
        /// </summary>
        private int GetPrice(int inpCurrencyID, int inpPriceListID, int inpProductID, ref double outPriceValue)
        {
            int lResult = 0;

            SqlParameter[] lParameters = new SqlParameter[3];

            lParameters[0] = new SqlParameter("@ID_currency", DbType.Int32);
            lParameters[0].Value = inpCurrencyID;

            lParameters[1] = new SqlParameter("@ID_product", DbType.Int32);
            lParameters[1].Value = inpProductID;

            lParameters[2] = new SqlParameter("@ID_price_list", DbType.Int32);
            lParameters[2].Value = inpPriceListID;

            try
            {
                SqlDataReader lReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_Price", lParameters);
                // Only the first row is read, and its column 0 must be readable as a double. If no
                // row comes back, the method still returns FINISHED and outPriceValue keeps the
                // caller's starting value. A NULL or wrongly typed column throws, and it is
                // reported as SQL_QUERY_ERROR with outPriceValue unchanged.
                if (lReader.Read())
                    outPriceValue = lReader.GetDouble(0);
                lReader.Close();
                lResult = (int)RESULT_STATE.FINISHED;
            }
            catch (Exception ex)
            {
                var log = new MessageLogRequest();
                log.Description = ex.Source;
                log.Message = ex.Message;
                log.Priority = (int)TracePrior.TP_Normal;
                log.LogFileID = LogFileIdentifier.LFI_Catalogue;
                log.RequestType = LogRequestType.RT_Sys_Create;
                _MicroCore.LogObjectMod.WriteMessage(log);

                lResult = (int)RESULT_STATE.SQL_QUERY_ERROR;
            }

            return lResult;
        } // GetPrice
        #endregion
    } // PriceModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
