using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Datovy kontejner pro Invoice
    /// </summary>
    public class InvoiceData:GenISObjectData
    {
        /// <summary>
        /// Invoice attributes carried with the generic ISObject data.
        /// </summary>
        public InvoiceAttributes Invoice;
    }
}
