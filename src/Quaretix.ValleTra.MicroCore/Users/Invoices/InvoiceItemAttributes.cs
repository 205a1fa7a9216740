using System;
using Quaretix.ValleTra.DatabaseLayer;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Datove atributy pro polozku faktury
    /// Tyto atributy jsou vazany k sql procedurram:
    ///     IN_CreateInvoiceItem
    /// </summary>
    public class InvoiceItemAttributes:BaseAttributes
    {
        /// <summary>
        /// Metoda nastavi primarni klic. Musi byt v potomkovi implementovana z duvodu metody FillDataToDataTable
        /// </summary>
        /// <param name="Value"></param>
        public override void SetPrimaryKey(int Value)
        {
            // Stores the key in IDInvoiceItem, the field GetPrimaryKey returns. IDInvoice is only
            // the link to the parent invoice and must not serve as the key here.
            IDInvoiceItem = Value;
        }

        /// <summary>
        /// Metoda vraci primarni klic. Musi byt v potomkovi implementovana metoda z duvodu metody GenISObjectData.GetPrimaryKey
        /// </summary>
        /// <returns></returns>
        public override int GetPrimaryKey()
        {
            // Returns int.MinValue until a key is set. New items start with Guarantee at 24, and
            // with Quantity, VAT and every price field at 0. Number1 to Number3 start at
            // int.MinValue, which is -2147483648.0. So an unset number can be told apart from a
            // real 0, but an unset price cannot.
            return IDInvoiceItem;
        }

        /// <summary>
        /// Primarni klic - namespace
        /// </summary>
        public int IDInvoiceItem = int.MinValue;         //      intIDInvoiceItem        INTEGER             PRIMARY_KEY
        /// <summary>
        /// ID vazby na fakturu, ke ktere se polozka tyka
        /// </summary>
        public int IDInvoice = int.MinValue;             //      intIDInvoice            INTEGER
        /// <summary>
        /// GUID
        /// </summary>
        public string Guid = string.Empty;                  //      nchGuid                 NCHAR(40)
        /// <summary>
        /// Poradove cislo
        /// </summary>
        public int Ordering = int.MinValue;              //      intOrdering             INTEGER
        /// <summary>
        /// EAN
        /// </summary>
        public string EAN = string.Empty;                   //      nchEAN                  NCHAR(15)
        /// <summary>
        /// Katalogove cislo
        /// </summary>
        public string CatalogueNumber = string.Empty;       //      nchCatalogueNumber      NCHAR(25)
        /// <summary>
        /// Popis
        /// </summary>
        public string Description = string.Empty;           //      lonDescription          TEXT
        /// <summary>
        /// Poznamka
        /// </summary>
        public string Note = string.Empty;                  //      lonNote                 TEXT
        /// <summary>
        /// Zaruka
        /// </summary>
        public double Guarantee = 24;          //      fltGuarantee            DOUBLE_PRECISION
        /// <summary>
        /// Mnozstvi
        /// </summary>
        public double Quantity = 0;            //      fltQuantity             DOUBLE_PRECISION
        /// <summary>
        /// Ozsaceni (J, KS, M atd.)
        /// </summary>
        public string Unit = string.Empty;                  //      nchUnit                 NCHAR(10)
        /// <summary>
        /// Procenta DPH
        /// </summary>
        public double VAT = 0;                 //      fltVAT                  DOUBLE_PRECISION
        /// <summary>
        /// Cena za kus bez dph
        /// </summary>
        public double UnitPrice = 0;           //      fltUnitPrice            DOUBLE_PRECISION
        /// <summary>
        /// Cena za kus s dph
        /// </summary>
        public double UnitPriceWithVAT = 0;   //      fltUnitPriceWithVAT     DOUBLE_PRECISION
        /// <summary>
        /// Cena celkem bez dph
        /// </summary>
        public double Price = 0;               //      fltPrice                DOUBLE_PRECISION
        /// <summary>
        /// Cena celkem s dph
        /// </summary>
        public double PriceWithVAT = 0;       //      fltPriceWithVAT         DOUBLE_PRECISION
        /// <summary>
        /// Cislo 1
        /// </summary>
        public double Number1 = int.MinValue;        //      fltNumber1              DOUBLE_PRECISION
        /// <summary>
        /// Cislo 2
        /// </summary>
        public double Number2 = int.MinValue;        //      fltNumber2              DOUBLE_PRECISION
        /// <summary>
        /// Cislo 3
        /// </summary>
        public double Number3 = int.MinValue;        //      fltNumber3              DOUBLE_PRECISION
        /// <summary>
        /// Text 1
        /// </summary>
        public string Text1 = string.Empty;                 //      nstText1                NSTRING
        /// <summary>
        /// Text 2
        /// </summary>
        public string Text2 = string.Empty;                 //      nstText2                NSTRING
        /// <summary>
        /// Text 3
        /// </summary>
        public string Text3 = string.Empty;                 //      nstText3                NSTRING
    }
}
