/*
 * Plain field holders for three levels of global settings: sections, subsections that refer to a
 * section through IDGlobalSettSection, and values that refer to a subsection through
 * IDGlobalSettSubSection. Each class routes the base GetPrimaryKey/SetPrimaryKey pair to its own
 * ID field.
 */
using System;

namespace Quaretix.ValleTra.MicroCore.Bases
{

    #region Globalni nastaveni
    public class GlobalSettSectionAttributes : ISObjectBaseAttributes
    {
        public override Int32 GetPrimaryKey() { return IDGlobalSettSection; }
        public override void SetPrimaryKey(Int32 Value) { IDGlobalSettSection = Value; }

        /// <summary>
        /// Every ID starts at Int32.MinValue, so an object that never had its key set returns that
        /// value from GetPrimaryKey.
        /// </summary>
        public Int32 IDGlobalSettSection = Int32.MinValue;
        public String SectionCode = String.Empty;
        public Boolean TemplatePrecompileRequired = false;
    }

    public class GlobalSettSubSectionAttributes : BaseAttributes
    {
        public override Int32 GetPrimaryKey() { return IDGlobalSettSubSection; }
        public override void SetPrimaryKey(Int32 Value) { IDGlobalSettSubSection = Value; }

        public Int32 IDGlobalSettSubSection = Int32.MinValue;
        public Int32 IDGlobalSettSection = Int32.MinValue;
        public String Description = String.Empty;
        public String SubSectionCode = String.Empty;
    }

    public class GlobalSettValueAttributes : BaseAttributes
    {
        public override Int32 GetPrimaryKey() { return IDGlobalSettValue; }
        public override void SetPrimaryKey(Int32 Value) { IDGlobalSettValue = Value; }

        public Int32 IDGlobalSettValue = Int32.MinValue;
        public Int32 IDGlobalSettSubSection = Int32.MinValue;
        public String KeyName = String.Empty;
        public String Value = String.Empty;
        /// <summary>
        /// The value and its default are both kept as text, next to ValueType.
        /// </summary>
        public String ValueType = String.Empty;
        public String DefaultValue = String.Empty;
        public Boolean ExchangeDisabled = false;
    }

    #endregion
}
