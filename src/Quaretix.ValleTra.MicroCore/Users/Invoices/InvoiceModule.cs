using Quaretix.ValleTra.DatabaseLayer;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Definuje metody, ktere budou slouzit k manipulaci s daty faktury
    /// </summary>
    public class InvoiceModule:BaseModule
    {
        /// <summary>
        /// Only hands the shared MicroCoreModule to BaseModule; holds no state of its own.
        /// </summary>
        public InvoiceModule(MicroCoreModule inMicroCoreModule)
            : base (inMicroCoreModule)
        {
        }
    }
}
