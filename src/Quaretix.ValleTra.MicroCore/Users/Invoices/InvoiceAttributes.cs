using System;
using Quaretix.ValleTra.DatabaseLayer;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Datove atributy pro fakturu
    /// Tyto atributy jsou vazany k sql procedurram:
    ///     IN_CreateInvoice
    /// </summary>
    public class InvoiceAttributes:ISObjectBaseAttributes
    {
        /// <summary>
        /// Metoda nastavi primarni klic. Musi byt v potomkovi implementovana z duvodu metody FillDataToDataTable
        /// </summary>
        /// <param name="Value"></param>
        public override void SetPrimaryKey(int Value)
        {
            // Writes the key into IDInvoice, the same field GetPrimaryKey reads. A key assigned
            // after the row is stored is therefore what later lookups get back. Using any other
            // field here would make the two methods disagree.
            IDInvoice = Value;
        }

        /// <summary>
        /// Metoda vraci primarni klic. Musi byt v potomkovi implementovana metoda z duvodu metody GenISObjectData.GetPrimaryKey
        /// </summary>
        /// <returns></returns>
        public override int GetPrimaryKey()
        {
            // Returns int.MinValue until a key is set, because IDInvoice starts at that value. The
            // other ID fields start the same way. AmountWithoutVat and AmountWithVat are doubles
            // set from int.MinValue, so an unset amount reads -2147483648.0. A test for it must
            // compare with int.MinValue, not double.MinValue. Dates start at
            // DBEngine.DATETIME_NULL_VALUE and the short type fields start at 0. The trailing
            // column notes give the stored widths, for example NCHAR(50) for InvoiceNumber and
            // NCHAR(20) for Comment.
            return IDInvoice;
        }

        /// <summary>
        /// Primarni klic - klic tabulky
        /// </summary>
        public int IDInvoice = int.MinValue;             //      intIDInvoice            INTEGER             PRIMARY_KEY
        /// <summary>
        /// Rozliseni, zda se jedna o vystavenou nebo prijatou fakturu.
        /// (InvoiceType:EnInvoiceCreator)
        /// </summary>
        public short InvoiceCreator = 0;    //      intInvoiceCreator       SMALLINT       
        /// <summary>
        /// Typ faktury.
        /// (InvoiceType:TP_InvoiceType)
        /// </summary>
        public short InvoiceType = 0;       //      intInvoiceType          SMALLINT       
        /// <summary>
        /// Cislo faktury.
        /// </summary>
        public string InvoiceNumber = string.Empty;         //      nchInvoiceNumber        NCHAR(50)
        /// <summary>
        /// ID Currency used on invoice, used with CXCurrencyModule
        /// (Semantics area:Common)
        /// </summary>
        public int IDCurrency = int.MinValue;             //      intIDCurrency           INTEGER
        /// <summary>
        /// Code of currency, eq. EUR, CZK...
        /// (Semantics area:Common)
        /// </summary>
        public string CurrencyCode = string.Empty;          //      nchCurrencyCode         NCHAR(5)                    P
        /// <summary>
        /// Datum Zdanitelneho plneni
        /// (Semantics area:Invoice, Identity:Cizi)
        /// </summary>
        public DateTime FulfillmentDate = DBEngine.DATETIME_NULL_VALUE;      //      datFulfillmentDate  DATE
        /// <summary>
        /// Datum vystaveni
        /// (Semantics area:Invoice, Identity:Cizi)
        /// </summary>
        public DateTime IssuedOn = DBEngine.DATETIME_NULL_VALUE;             //      datIssuedOn         DATE
        /// <summary>
        /// Datum odesláni
        /// (Semantics area:Invoice, Identity:Cizi)
        /// </summary>
        public DateTime SentOn = DBEngine.DATETIME_NULL_VALUE;             //      datSentOn           DATE
        /// <summary>
        /// Datum prijeti
        /// (Semantics area:Invoice, Identity:Cizi)
        /// </summary>
        public DateTime ReceivedOn = DBEngine.DATETIME_NULL_VALUE;             //      datReceivedOn       DATE
        /// <summary>
        /// Datum splatnosti
        /// (Semantics area:Invoice, Identity:Cizi)
        /// </summary>
        public DateTime Due = DBEngine.DATETIME_NULL_VALUE;             //      datDue              DATE
        /// <summary>
        /// ID vztazeneho subjektu (Issuer/Receiver):          ID vystavovatele nebo prijemce
        /// </summary>
        public int IDIssuerAddress = int.MinValue;        //      intIDIssuerAddress      INTEGER             F           X 
        /// <summary>
        /// ID vztazeneho subjektu (Issuer/Receiver):          ID prijemce nebo vystvovatele
        /// </summary>
        public int IDReceiverAddress = int.MinValue;      //      intIDReceiverAddress    INTEGER             F           X
        /// <summary>
        /// Id vztazene subjekt (Issuer/Receiver):             ID Uctu prijemce
        /// </summary>
        public int IDReceiverAccount = int.MinValue;      //      intIDReceiverAccount    INTEGER             F           X
        /// <summary>
        /// ID vztazeneho suhrnu DPH.
        /// </summary>
        public int IDVATSummary = int.MinValue;           //      intIDVATSummary         INTEGER             F           X
        /// <summary>
        /// Suma bez dph
        /// </summary>
        public double AmountWithoutVat = int.MinValue;       //      fltAmountWithoutVat     DOUBLE_PRECISION
        /// <summary>
        /// Suma s dph
        /// </summary>
        public double AmountWithVat = int.MinValue;          //      fltAmountWithVat        DOUBLE_PRECISION
        /// <summary>
        /// Typ platby. Enumerate - TP_InvoicePaymentType
        /// </summary>
        public short PaymentType = 0;      //      intPaymentType          SMALLINT
        /// <summary>
        /// Forma platby.
        /// </summary>
        public string PaymentForm = string.Empty;           //      nchPaymentForm          NCHAR(40)
        /// <summary>
        /// Variabilni symbol platby.
        /// </summary>
        public string VariableCode = string.Empty;          //      nstVariableCode         NVARCHAR(20)
        /// <summary>
        /// Konstantni symbol platby.
        /// </summary>
        public string ConstantCode = string.Empty;          //      nstConstantCode         NVARCHAR(20)
        /// <summary>
        /// Text pred poloznkami
        /// </summary>
        public string TextBeforeItems = string.Empty;       //      lonTextBeforeItems      TEXT
        /// <summary>
        /// Text za poloznkami
        /// </summary>
        public string TextAfterItems = string.Empty;        //      lonTextAfterItems       TEXT
        /// <summary>
        /// Komentar faktury.
        /// </summary>
        public string Comment = string.Empty;               //      nchComment              NCHAR(20)
    }
}
