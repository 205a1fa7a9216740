namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
    using System;

    /// <summary>
    ///     Typovani prav k objektum.
    /// </summary>
    public enum EnumISObjectRightType
    {
        /// <summary>
        ///     Možnost vytvořit (příkaz New) nový objekt daného typu.
        /// </summary>
        CREATE,

        /// <summary>
        ///     Možnost smazat daný objekt.
        /// </summary>
        DELETE,

        /// <summary>
        ///     Možnost provést daný objekt.
        /// </summary>
        EXECUTE,

        /// <summary>
        ///     Možnost číst daný objekt.
        /// </summary>
        READ,

        /// <summary>
        ///     Možnost modifikovat daný objekt.
        /// </summary>
        UPDATE,
        /// <summary>
        /// Members have no explicit values, so they number from 0 in declaration order and this one
        /// is 5; inserting or reordering members renumbers those after it.
        /// </summary>
        ja_nevim_co,
    }

    /// <summary>
    /// Pairs a rights holder with an ISObject by their foreign keys and holds one short per right.
    /// ACCESS, CHANGE, CHANGERIGHTS and WRITE have no matching EnumISObjectRightType member.
    /// </summary>
    public struct RightsToISObject
    {
        /// <summary>
        ///     Certificate executing
        /// </summary>
        public short EXECUTE;

        /// <summary>
        ///     Certificate accessing
        /// </summary>
        public short ACCESS;

        /// <summary>
        ///     Certificate reading
        /// </summary>
        public short READ;

        /// <summary>
        ///     Certificate modifying
        /// </summary>
        public short CHANGE;

        /// <summary>
        ///     Certificate right-changing
        /// </summary>
        public short CHANGERIGHTS;

        /// <summary>
        ///     Certificate writing
        /// </summary>
        public short WRITE;

        /// <summary>
        ///     Certificate deleting
        /// </summary>
        public short DELETE;

        /// <summary>
        ///     Rights-Holder ID FOREIGN KEY
        /// </summary>
        public Int32 IDRightsHolder;

        /// <summary>
        ///     ISObject ID FOREIGN KEY
        /// </summary>
        public Int32 IDISObject;
    }
}
