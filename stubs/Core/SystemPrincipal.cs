// Stand-in for the content-library engine, which can't be had here: the engine's principal,
// reduced to the database location and library name that the services read.
using System;

namespace Connectivity.Core.Security
{
    public class SystemPrincipal : IDisposable
    {
        /// <summary>
        /// Process-wide: every thread sees the same current principal.
        /// </summary>
        public static SystemPrincipal CurrentPrincipal { get; private set; }

        /// <summary>
        /// The database location, the folder that holds the knowledge libraries.
        /// </summary>
        public string Token;

        /// <summary>
        /// The library the services act on; null for a principal that names none.
        /// </summary>
        public string LibraryName;

        private SystemPrincipal m_previous;

        public static SystemPrincipal Assign()
        {
            return Assign(null, null);
        }

        public static SystemPrincipal Assign(string token)
        {
            return Assign(token, null);
        }

        public static SystemPrincipal Assign(string token, string libraryName)
        {
            SystemPrincipal principal = new SystemPrincipal();
            principal.Token = token;
            principal.LibraryName = libraryName;
            principal.m_previous = CurrentPrincipal;
            CurrentPrincipal = principal;
            return principal;
        }

        public void SetDBLocation(string location)
        {
            Token = location;
        }

        /// <summary>
        /// Puts back the principal that was current when this one was assigned.
        /// </summary>
        public void Dispose()
        {
            CurrentPrincipal = m_previous;
        }
    }
}
