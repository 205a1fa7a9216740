/*
 * Holds one row that links an order to an invoice; IDRow is the key that GetPrimaryKey and
 * SetPrimaryKey read and write.
 */
using Quaretix.ValleTra.MicroCore;
using Quaretix.ValleTra.Misc.Cache;

namespace Quaretix.ValleTra.MicroCore.Users.Invoices
{
    /// <summary>
    /// Datovy kontejner
    /// </summary>
    public class OrderInInvoiceAttributes:BaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDRow;
        }

        public override void SetPrimaryKey(int Value)
        {
            IDRow = Value;
        }

        /// <summary>
        /// int.MinValue marks an ID that has not been set.
        /// </summary>
        public int IDRow = int.MinValue;
        public int IDOrder = int.MinValue;
        public int IDInvoice = int.MinValue;
    }
}
