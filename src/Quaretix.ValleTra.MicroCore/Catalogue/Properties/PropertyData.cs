/*
 * Three value-type records for properties. A base wrapper holds the base attributes. A property
 * record combines shared object data, that wrapper, language data and its own attributes. A group
 * record has no base wrapper.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Properties
{
    using Quaretix.ValleTra.MicroCore.Bases;

    /// <summary>
    ///     Pro šablonu PropertyBase.xml
    /// </summary>
    public struct PropertyBaseData
    {
        public PropertyBaseAttributes PropertyBase;
    }

    /// <summary>
    ///     Pro šablonu Property.xml
    /// </summary>
    public struct PropertyData
    {
        public ISObjectData ISObjectData;

        /// <summary>
        /// The base attributes sit one level deeper, so they are read as
        /// PropertyBaseData.PropertyBase.
        /// </summary>
        public PropertyBaseData PropertyBaseData;
        public LangDependantData LanguageDependantData;
        public PropertyAttributes Property;
    }

    /// <summary>
    ///     Pro šablonu PropertyGroup.xml
    /// </summary>
    public struct PropertyGroupData
    {
        public ISObjectData ISObjectData;

        public LangDependantData LanguageDependantData;

        public PropertyGroupAttributes PropertyGroup;
    }
}
