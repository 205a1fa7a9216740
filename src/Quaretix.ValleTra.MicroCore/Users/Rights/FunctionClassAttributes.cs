/*
 * Holds one function class, keyed by IDFunctionClass through the primary-key overrides. New
 * instances start as removable and as an interface, without the default right.
 */
using Quaretix.ValleTra.DatabaseLayer;

namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
    /// <summary>
    /// Datove atributy pro tridu funkci
    /// </summary>
    public class FunctionClassAttributtes : ISObjectBaseAttributes
    {
        public override int GetPrimaryKey()
        {
            return IDFunctionClass;
        }

        public override void SetPrimaryKey(int Value)
        {
            IDFunctionClass = Value;
        }

        /// <summary>
        /// int.MinValue marks a key that has not been set.
        /// </summary>
        public int IDFunctionClass = int.MinValue;
        public string Description = string.Empty;
        public bool Removable = true;
        public bool Interface = true;
        public string ShortName = string.Empty;
        public bool DefaultRight = false;
    }
}
