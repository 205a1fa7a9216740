using System;
using System.Collections;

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
            ArrayList lAccountPriceListIDList = new ArrayList();
            int lResult = 0;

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
