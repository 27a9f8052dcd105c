// Stands in for the program's account sign-in (an outside server).
// Answers "not logged in"; Login refuses and returns false.
namespace FTM.Shared
{
    /// <summary>
    /// Sign-in to the online account.
    /// </summary>
    public static class FTMSecurity
    {
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>
        /// Signing in is not possible here; nothing passes the check.
        /// </summary>
        public static bool Login(bool interactive)
        {
            return false;
        }
    }
}
