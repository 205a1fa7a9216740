/*
 * Bundles shared object data, language-dependent data and component group name attributes into one
 * value-type record that is copied whole on assignment.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products.Components
{
    using Quaretix.ValleTra.MicroCore.Bases;

    /// <summary>
    ///     Pro šablonu ComponentGroupName.xml
    /// </summary>
    public struct ComponentGroupNameData
    {
        public ISObjectData ISObjectData;

        public LangDependantData LanguageDependantData;

        public ComponentGroupName ComponentGroupName;
    }
}
