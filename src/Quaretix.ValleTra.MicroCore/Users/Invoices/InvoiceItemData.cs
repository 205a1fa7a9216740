using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Datovy kontejner pro InvoiceItem
    /// </summary>
    public class InvoiceItemData:GenISObjectData
    {

        /// <summary>
        /// Invoice item attributes carried with the generic ISObject data.
        /// </summary>
        public InvoiceItemAttributes InvoiceItem;
    }
}
