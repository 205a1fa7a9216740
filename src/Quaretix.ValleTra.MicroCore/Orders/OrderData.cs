/*
 * Pairs shared object data with order attributes; unlike delivery and payment methods, it carries
 * no language-dependent data.
 */
namespace Quaretix.ValleTra.MicroCore.Orders
{
    using Quaretix.ValleTra.MicroCore.Bases;

    /// <summary>
    ///     Pro šablonu Order.xml
    /// </summary>
    public struct OrderData
    {
        public ISObjectData ISObjectData;

        public OrderAttributes Order;
    }
}
