/*
 * Pairs shared object data with function class attributes; unlike roles and account groups, it
 * carries no rights-holder data.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Rights
{
    using Quaretix.ValleTra.MicroCore.Bases;

    /// <summary>
    /// projev pro template FunctionClass_xxx.xml
    /// </summary>
    public struct FunctionClassData
    {
        public ISObjectData ISObjectData;

        public FunctionClassAttributtes FunctionClass;
    }
}
