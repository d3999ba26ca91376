using System;
using System.IO;
using System.Linq;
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

        protected static CCServerProxies.Content.FamilyAspect Aspect(string name, string index = "0", string format = "text")
        {
            return new CCServerProxies.Content.FamilyAspect { AspectName = name, Index = index, Format = format };
        }

        protected static byte[] Text(string text)
        {
            return System.Text.Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Adds a family with text aspects of index 0, given as name and text in turn.
        /// </summary>
        protected CCServerProxies.Content.Family AddFamily(string library, Guid moniker, params string[] aspects)
        {
            var names = Enumerable.Range(0, aspects.Length / 2).Select(i => Aspect(aspects[2 * i])).ToArray();
            var blobs = Enumerable.Range(0, aspects.Length / 2).Select(i => Text(aspects[2 * i + 1])).ToArray();
            return Content.AddFamily(Ctx, library, "en", moniker, 0, Guid.Empty, Guid.Empty, false, names, blobs);
        }

        public void Dispose()
        {
            SecurityServiceMethods.SignOut(Ctx);
        }
    }
}
