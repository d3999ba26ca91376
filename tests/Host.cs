using System;
using System.IO;
using CCServerProxies.Desktop;
using CCServerProxies.Security;
using Xunit;

// The current principal is process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CCServerProxies.Desktop.Tests
{
    /// <summary>
    /// Each test starts as a host does: it signs in on a new folder and takes the providers
    /// through Factory; it signs out at the end.
    /// </summary>
    public abstract class Host : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        protected readonly SecurityContext Ctx;
        protected readonly KnowledgeLibrary.Interface Libraries;
        protected readonly Content.Interface Content;

        protected Host()
        {
            Ctx = SecurityServiceMethods.SignIn(Folder);
            Libraries = KnowledgeLibraryProvider.Factory(Ctx);
            Content = ContentProvider.Factory(Ctx);
        }

        protected KnowledgeLibrary.KnowledgeLibrary AddLibrary(string name)
        {
            return Libraries.AddKnowledgeLibrary(Ctx, name, Guid.NewGuid(), "DC");
        }

        public void Dispose()
        {
            SecurityServiceMethods.SignOut(Ctx);
        }
    }
}
