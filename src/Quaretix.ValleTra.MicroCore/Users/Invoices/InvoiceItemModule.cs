using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Definuje metody, ktere budou slouzit k manipulaci s daty polozek faktury
    /// </summary>
    public class InvoiceItemModule:BaseModule
    {
        /// <summary>
        /// Only hands the shared MicroCoreModule to BaseModule; holds no state of its own.
        /// </summary>
        public InvoiceItemModule(MicroCoreModule inMicroCoreModule)
            : base (inMicroCoreModule)
        {
        }
    }
}
