/*
 * Declares records for a VAT rate, a VAT summary and one rate line of such a summary; of these,
 * only VATRateAttributes is marked Serializable. It also declares two modules whose private
 * methods each return 0 with no other effect. Each record exposes its own ID field as the primary
 * key through the GetPrimaryKey and SetPrimaryKey overrides, and nothing here reads or writes the
 * database.
 */
using System;

namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
{
    [Serializable]
    public class VATRateAttributes : ISObjectBaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDVATRate;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDVATRate = Value;
        } // SetPrimaryKey

        /// <summary>
        /// The key starts at int.MinValue and Description at the empty string rather than null, so
        /// string operations on a fresh record do not throw.
        /// </summary>
        public int IDVATRate = int.MinValue;
        public string Description = string.Empty;
    } // VATRateAttributes

    public class VATSummaryAttributes : BaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDVATSummary;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDVATSummary = Value;
        } // SetPrimaryKey

        public int IDVATSummary = int.MinValue;
    } // VATSummaryAttributes

    public class VATSummaryRateAttributes : BaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDRow;
        } // GetPrimaryKey

        public override void SetPrimaryKey(int Value)
        {
            IDRow = Value;
        } // SetPrimaryKey

        /// <summary>
        /// IDRow is the line's own key, while IDVATSummary and IDVATRate point to the summary it
        /// belongs to and the rate it applies.
        /// </summary>
        public int IDRow = int.MinValue;
        public int IDVATSummary = int.MinValue;
        public int IDVATRate = int.MinValue;
        /// <summary>
        /// The rate value and the three amounts are separate fields, each starting at int.MinValue
        /// (-2147483648 as a double). Nothing in this class derives one from another or keeps
        /// AmountWithVAT equal to AmountWithoutVAT plus VATAmount.
        /// </summary>
        public double VATRateValue = int.MinValue;
        public double AmountWithoutVAT = int.MinValue;
        public double VATAmount = int.MinValue;
        public double AmountWithVAT = int.MinValue;
    } // VATSummaryRateAttributes

    public class VATRateModule : BaseModule
    {
        public VATRateModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region VATRateEvidenceIntern
        private int ReadVATRateISObjectID()
        {
            int lResult = 0;

            return lResult;
        } // ReadVATRateISObjectID

        private int GetVATRateISObjectID()
        {
            int lResult = 0;

            return lResult;
        } // GetVATRateISObjectID

        private int CreateVATRate()
        {
            int lResult = 0;

            return lResult;
        } // CreateVATRate

        private int StoreVATRate()
        {
            int lResult = 0;

            return lResult;
        } // StoreVATRate

        private int SplitVATRateData()
        {
            int lResult = 0;

            return lResult;
        } // SplitVATRateData
        #endregion
    } // VATRateModule

    public class VATRateBasicRequestsModule : BaseModule
    {
        public VATRateBasicRequestsModule(MicroCoreModule inMicroCoreModule) : base(inMicroCoreModule)
        {
        }

        #region BasicRequestsEvidence
        private int DeleteVATRateRequest()
        {
            int lResult = 0;

            return lResult;
        } // DeleteVATRateRequest
        #endregion
    } // VATRateBasicRequestsModule
} // namespace Quaretix.ValleTra.MicroCore.Catalogue.Prices
