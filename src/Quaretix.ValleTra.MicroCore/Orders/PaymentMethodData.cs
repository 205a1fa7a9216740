/*
 * Bundles shared object data, language-dependent data and payment method attributes into one
 * value-type record, with the same layout as DeliveryMethodData.
 */
namespace Quaretix.ValleTra.MicroCore.Orders
{
    using Quaretix.ValleTra.MicroCore.Bases;

    public struct PaymentMethodData
    {
        public ISObjectData ISObjectData;
        public LangDependantData LanguageDependantData;
        public PaymentMethodAttributes PaymentMethod;
    }
}
