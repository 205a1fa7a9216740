/*
 * Bundles shared object data, language-dependent data and delivery method attributes into one
 * value-type record.
 */
namespace Quaretix.ValleTra.MicroCore.Orders
{
    using Quaretix.ValleTra.MicroCore.Bases;

    public struct DeliveryMethodData
    {
        public ISObjectData ISObjectData;
        public LangDependantData LanguageDependantData;
        public DeliveryMethodAttributes DeliveryMethod;
    }
}
