// Stand-in for the content-library engine, which can't be had here: its security and knowledge
// library services over the in-memory store.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Connectivity.Content.Objects;
using Connectivity.Core.Objects;
using Connectivity.Core.Security;

namespace Connectivity.Core.Services
{
    public class SecurityService
    {
    }

    public class KnowledgeLibraryService
    {
        public Connectivity.Core.Objects.KnowledgeLibrary AddKnowledgeLibrary(string libraryName, Guid libraryGuid, string partitionId)
        {
            var libraries = LibraryStore.AtLocation();
            if (libraries.Exists(l => l.Library.DatabaseName == libraryName))
                throw new ArgumentException("Library " + libraryName + " is already there.");

            var library = new Connectivity.Core.Objects.KnowledgeLibrary();
            library.Id = LibraryStore.NextId();
            library.DatabaseName = libraryName;
            library.LibraryGuid = libraryGuid;
            library.CreateDate = DateTime.UtcNow;
            // A local sign-in has no user id.
            library.CreateUser = 0;
            library.FullPath = Path.Combine(SystemPrincipal.CurrentPrincipal.Token ?? "", libraryName);
            library.DbVersion = LibraryStore.Version;

            var stored = new StoredLibrary();
            stored.Library = library;
            stored.Info = new LibraryInfo();
            stored.Info.LibraryName = libraryName;
            stored.Info.DisplayName = libraryName;
            stored.Info.LibraryId = libraryGuid;
            stored.Info.RevisionId = Guid.NewGuid();
            stored.TocVersion = Guid.NewGuid();
            libraries.Add(stored);
            return library;
        }

        public void DeleteKnowledgeLibrary(long libraryId)
        {
            LibraryStore.AtLocation().Remove(LibraryStore.WithId(libraryId));
        }

        public void DeleteKnowledgeLibrary(string libraryName)
        {
            LibraryStore.AtLocation().Remove(LibraryStore.Named(libraryName));
        }

        public ArrayList FindKnowledgeLibraries(Guid[] libraryGuids)
        {
            return Find(libraryGuids, (l, guid) => l.LibraryGuid == guid);
        }

        public ArrayList FindKnowledgeLibrariesByIds(long[] ids)
        {
            return Find(ids, (l, id) => l.Id == id);
        }

        public ArrayList FindKnowledgeLibrariesByNames(string[] names)
        {
            return Find(names, (l, name) => l.DatabaseName == name);
        }

        public ArrayList GetAllKnowledgeLibraries()
        {
            return new ArrayList(LibraryStore.AtLocation().Select(l => l.Library).ToList());
        }

        public void AnalyzeDatabase()
        {
            Measure(LibraryStore.Current());
        }

        public void VacuumDatabase()
        {
            Measure(LibraryStore.Current());
        }

        public bool SetInternalOption(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            LibraryStore.Options[key] = value;
            return true;
        }

        public void MigrateKnowledgeLibrary()
        {
            LibraryStore.Current().Library.DbVersion = LibraryStore.Version;
        }

        /// <summary>
        /// The libraries that match the keys, in the order of the keys; a key that matches none
        /// adds nothing.
        /// </summary>
        private static ArrayList Find<T>(T[] keys, Func<Connectivity.Core.Objects.KnowledgeLibrary, T, bool> matches)
        {
            var all = LibraryStore.AtLocation().Select(l => l.Library).ToList();
            return new ArrayList(keys.Select(key => all.Find(l => matches(l, key))).Where(l => l != null).ToList());
        }

        /// <summary>
        /// The size of a library is the bytes of aspect data it holds.
        /// </summary>
        private static void Measure(StoredLibrary library)
        {
            library.Library.DbSize = library.Families.SelectMany(f => f.Aspects).Sum(a => a.Data == null ? 0L : a.Data.LongLength);
        }
    }
}
