/*
 * Attribute records for language rows. LanguageAttrsAttributes carries a name, description,
 * disabled flag, IDLanguage and IDLanguageDependant. That last field is the one
 * LanguageDependantAttributes uses as its primary key.
 */
using System;
using System.Data.SqlClient;

namespace Quaretix.ValleTra.MicroCore
{
    #region LANGUAGE
    public class LanguageAttrsAttributes : BaseAttributes
    {
        /// <summary>
        /// IDRow, not either language ID, is this record's key. All IDs start at Int32.MinValue.
        /// </summary>
        public override Int32 GetPrimaryKey() { return IDRow; }
        public override void SetPrimaryKey(Int32 Value) { IDRow = Value; }

        public Int32 IDRow = Int32.MinValue;
        public String Name = String.Empty;
        public String Description = String.Empty;
        public Int32 IDLanguage = Int32.MinValue;
        public Int32 IDLanguageDependant = Int32.MinValue;
        public Boolean Disabled = false;
    }
    #endregion

    public class LanguageDependantAttributes : BaseAttributes
    {
        public override Int32 GetPrimaryKey() { return IDLanguageDependant; }
        public override void SetPrimaryKey(Int32 Value) { IDLanguageDependant = Value; }

        public Int32 IDLanguageDependant = Int32.MinValue;
    }
}
