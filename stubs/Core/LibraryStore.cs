// Stand-in for the content-library engine, which can't be had here: the in-memory store that its
// services work on, kept for the life of the process.
using System;
using System.Collections;
using System.Collections.Generic;
using Connectivity.Content.Objects;
using Connectivity.Core.Objects;
using Connectivity.Core.Security;

namespace Connectivity.Core.Services
{
    internal static class LibraryStore
    {
        /// <summary>
        /// The database version this stand-in writes.
        /// </summary>
        internal const int Version = 1;

        internal static readonly Hashtable Options = new Hashtable();

        private static readonly Dictionary<string, List<StoredLibrary>> s_locations = new Dictionary<string, List<StoredLibrary>>();

        private static long s_lastId;

        internal static long NextId()
        {
            return ++s_lastId;
        }

        /// <summary>
        /// The libraries at the current principal's database location.
        /// </summary>
        internal static List<StoredLibrary> AtLocation()
        {
            string location = SystemPrincipal.CurrentPrincipal.Token ?? "";
            List<StoredLibrary> libraries;
            if (!s_locations.TryGetValue(location, out libraries))
                s_locations[location] = libraries = new List<StoredLibrary>();
            return libraries;
        }

        /// <summary>
        /// The library that the current principal names.
        /// </summary>
        internal static StoredLibrary Current()
        {
            return Named(SystemPrincipal.CurrentPrincipal.LibraryName);
        }

        internal static StoredLibrary Named(string name)
        {
            return Required(AtLocation().Find(l => l.Library.DatabaseName == name), "Library " + name);
        }

        internal static StoredLibrary WithId(long id)
        {
            return Required(AtLocation().Find(l => l.Library.Id == id), "Library " + id);
        }

        internal static T Required<T>(T found, string what) where T : class
        {
            if (found == null)
                throw new ArgumentException(what + " is not there.");
            return found;
        }
    }

    internal class StoredLibrary
    {
        public Connectivity.Core.Objects.KnowledgeLibrary Library;
        public LibraryInfo Info;
        public Guid TocVersion;
        public List<StoredDomain> Domains = new List<StoredDomain>();
        public List<StoredFamily> Families = new List<StoredFamily>();
    }

    internal class StoredDomain
    {
        public Domain Domain;
        public CategoryList Roots = new CategoryList();
    }

    internal class StoredFamily
    {
        public Family Family;
        public List<FamilyAspect> Aspects = new List<FamilyAspect>();
        public DerivedFamily Link;
        public bool Pending;
    }
}
