/*
 * Builds a local security context for a database location from fixed values, with a no-op
 * sign-out.
 */
using SecurityFrame = CCServerProxies.Security;
using ServerAuth = Connectivity.Core.Services;

namespace CCServerProxies.Desktop
{
    public class SecurityServiceMethods
    {
        private static ServerAuth.SecurityService Service
        {
            get
            {
                // Each read of Service creates a fresh instance; none is cached.
                return new ServerAuth.SecurityService();
            }
        }

        /// <summary>
        /// The private constructor keeps callers on the static members.
        /// </summary>
        private SecurityServiceMethods() { }

        public static SecurityFrame.SecurityContext SignIn(string dbLocation)
        {
	        // Only dbLocation varies between calls; the other arguments are fixed.
	        return new SecurityFrame.SecurityContext(1, dbLocation, "DesktopContent", "","","", SecurityFrame.SecurityContext.AccessOptionEnum.Local);
        }

        public static void SignOut(SecurityFrame.SecurityContext secCtxt)
        {
            
        }
    }
}
