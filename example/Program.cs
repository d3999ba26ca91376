using System;
using System.Linq;
using System.Text;
using CCServerProxies.Desktop;

namespace CCServerProxies.Desktop.Example
{
    /// <summary>
    /// The shortest host: signs in on a folder, takes both providers through Factory, adds a
    /// library with a category and two families in it, prints the libraries and the table of
    /// contents, and signs out.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example <folder> <library name>");
                return 2;
            }
            string folder = args[0], name = args[1];

            var ctx = SecurityServiceMethods.SignIn(folder);
            var libraries = KnowledgeLibraryProvider.Factory(ctx);
            var content = ContentProvider.Factory(ctx);

            libraries.AddKnowledgeLibrary(ctx, name, Guid.NewGuid(), "DC");
            content.AddCategoryDomain(ctx, name, "Parts", false);
            Guid category = Guid.NewGuid();
            content.AddCategory(ctx, name, "Parts", new CCServerProxies.Content.Category { InternalName = category.ToString(), DisplayName1 = "Fasteners" }, Guid.Empty);
            foreach (string family in new[] { "Hex bolt", "Hex nut" })
            {
                // The aspect Category places the family; DisplayName names it in the table of contents.
                var aspects = new[] { "Category", "DisplayName" }.Select(a => new CCServerProxies.Content.FamilyAspect { AspectName = a, Index = "0", Format = "text" }).ToArray();
                var blobs = new[] { category.ToString(), family }.Select(Encoding.UTF8.GetBytes).ToArray();
                content.AddFamily(ctx, name, "en", Guid.NewGuid(), 0, Guid.Empty, Guid.Empty, false, aspects, blobs);
            }

            foreach (var library in libraries.GetAllKnowledgeLibraries(ctx))
                Console.WriteLine("Library {0} {1} (id {2})", library.Name, library.LibraryGuid, library.Id);
            var toc = content.GetTableOfContents2(ctx, name, "en");
            foreach (var c in toc.Categories)
            {
                Console.WriteLine("  Category {0}", c.DisplayName);
                foreach (var f in c.Families ?? new CCServerProxies.Content.TOCFamilyRef[0])
                    Console.WriteLine("    Family {0}", toc.Families.First(x => x.InternalName == f.InternalName).DisplayName);
            }

            SecurityServiceMethods.SignOut(ctx);
            return 0;
        }
    }
}
