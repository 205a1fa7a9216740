/*
 * Defines the price-list record and a module whose one working method finds which price list, and
 * of what type, applies to a given account and product. That lookup runs
 * sp_read_PriceListForAccountAndProduct through DBEngineMod. Like the price module, it logs
 * exceptions to the catalogue log and returns SQL_QUERY_ERROR. The module's private methods return
 * 0 and do nothing else.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Quaretix.ValleTra.Misc.Logging;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
    /// <summary>
    /// ! Reprezentuje prvek Cenníku v datovém modelu Katalogu
    /// </summary>
    [Serializable]
    public class PriceListAttributes : ISObjectBaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDPriceList;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDPriceList = Value;
        } // SetPrimaryKey

        /// <summary>
        /// IDPriceList and IDSupplier start at int.MinValue, while Type starts at 0, so a fresh
        /// record's type is indistinguishable from a stored type 0.
        /// </summary>
        public int IDPriceList = int.MinValue;
        public short Type = 0;
        public int IDSupplier = int.MinValue;
    } // PriceListAttributes
    
    public class PriceListModule : BaseModule
    {
        public PriceListModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region PriceListEvidence
        private int CreatePriceList()
        {
            int lResult = 0;

            return lResult;
        } // CreatePriceList

        private int StorePriceList()
        {
            int lResult = 0;

            return lResult;
        } // StorePriceList

        public int ReadPriceListIDForAccountAndProduct(int inpAccountID, int inpProductID, ref int outPriceListID, ref short outPriceListType)
        {
            int lResult = 0;

            SqlParameter[] lParameters = new SqlParameter[2];

            lParameters[0] = new SqlParameter("@ID_account", DbType.Int32);
            lParameters[0].Value = inpAccountID;

            lParameters[1] = new SqlParameter("@ID_product", DbType.Int32);
            lParameters[1].Value = inpProductID;

            try
            {
                SqlDataReader lReader = _MicroCore.DBEngineMod.ExecuteReader("sp_read_PriceListForAccountAndProduct", lParameters);
                // Only the first row counts: column 0 is read as a 32-bit ID and column 1 as a
                // 16-bit type. The procedure must return them in that order with matching SQL
                // types, or the read throws and the call reports SQL_QUERY_ERROR. With no row,
                // both outputs keep the caller's values and the result is still FINISHED.
                if (lReader.Read())
                {
                    outPriceListID = lReader.GetInt32(0);
                    outPriceListType = lReader.GetInt16(1);
                }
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
        } // ReadPriceListIDForAccountAndProduct
        #endregion

        #region PriceListEvidenceIntern
        private int SplitPriceListData()
        {
            int lResult = 0;

            return lResult;
        } // SplitPriceListData
        #endregion
    } // PriceListModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
