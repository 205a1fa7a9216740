namespace Quaretix.ValleTra.MicroCore.Users.Logging
{
    /// <summary>
    /// Subsystem class for logging user login data
    /// </summary>
    public class UserLoginModule: BaseModule
    {
        /// <summary>
        /// Adds nothing beyond the base constructor and passes the MicroCore module straight
        /// through.
        /// </summary>
        public UserLoginModule(MicroCoreModule inMicroCoreModule)
            : base (inMicroCoreModule)
        {
        }
    }
}
