/*
 * These tests cover library-level content in library "L": its info record, category domains,
 * category trees with parameters and icons, and the rules for converting between the category
 * model and storage. The constructor gives every test the same starting point, a fresh "L" with a
 * "Parts" domain. The image helpers supply base64 PNG and icon data so the tests can check how
 * images are stored and read back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CCServerProxies.Content;
using Xunit;

namespace CCServerProxies.Desktop.Tests
{
    public class LibraryContentTests : Host
    {
        /// <summary>
        /// The GUID that "L" got on creation. The test keeps it to show that an update never
        /// replaces it with the LibraryId it sends.
        /// </summary>
        private readonly Guid m_libraryGuid;

        public LibraryContentTests()
        {
            m_libraryGuid = AddLibrary("L").LibraryGuid;
            // Passing false leaves Parts visible: CategoryDomains reads it with IsVisible true,
            // while Hidden, added with true, reads false.
            Content.AddCategoryDomain(Ctx, "L", "Parts", false);
        }

        /// <summary>
        /// The category's GUID string becomes its InternalName, which GetCategory and
        /// DeleteCategory later use to find it.
        /// </summary>
        internal static Category NewCategory(Guid id, string name)
        {
            return new Category { InternalName = id.ToString(), DisplayName1 = name };
        }

        internal static CategoryAttribute Attribute(string name, string value)
        {
            return new CategoryAttribute { Name = name, Value = value };
        }

        /// <summary>
        /// Draws a 16x16 bitmap with one red pixel, encodes it in the given format and returns the
        /// bytes as base64, the form LibraryInfo.Icon takes.
        /// </summary>
        private static string ImageText(ImageFormat format)
        {
            using (var bitmap = new Bitmap(16, 16))
            using (var ms = new MemoryStream())
            {
                bitmap.SetPixel(3, 3, Color.Red);
                bitmap.Save(ms, format);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Returns the system application icon in .ico form as base64, the form UpdateCategory
        /// takes for a category icon.
        /// </summary>
        private static string IconText()
        {
            using (var ms = new MemoryStream())
            {
                SystemIcons.Application.Save(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        [Fact]
        public void LibraryInfo()
        {
            var before = Content.GetLibraryInfo(Ctx, "L");
            // A library whose info was never updated reports an empty icon string.
            Assert.Equal("", before.Icon);
            // LibraryName and LibraryId are sent with other values, and the reads below show both
            // are ignored. ReadOnly, the display fields and the attributes are kept.
            var sent = new LibraryInfo
            {
                Icon = ImageText(ImageFormat.Png), ReadOnly = true, LibraryName = "Other", LibraryId = Guid.NewGuid(),
                DisplayName = "Parts library", DefaultLanguage = "en", DisplayVersion = "2",
                Attributes = new[] { Attribute("Owner", "me"), Attribute("Site", "here") },
            };
            var stored = Content.UpdateLibraryInfo(Ctx, "L", sent);

            var read = Content.GetLibraryInfo(Ctx, "L");
            Assert.NotEqual(before.RevisionId, read.RevisionId);
            Assert.Equal(stored.RevisionId, read.RevisionId);
            Assert.Equal("L", read.LibraryName);
            Assert.Equal(m_libraryGuid, read.LibraryId);
            Assert.Equal(new[] { "Parts library", "en", "2" }, new[] { read.DisplayName, read.DefaultLanguage, read.DisplayVersion });
            Assert.Equal(new[] { "me", "here" }, read.Attributes.OrderBy(a => a.Name).Select(a => a.Value));
            // The icon is sent as PNG but comes back as JPEG at the same 16-pixel width.
            using (var icon = Image.FromStream(new MemoryStream(Convert.FromBase64String(read.Icon))))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, icon.RawFormat.Guid);
                Assert.Equal(16, icon.Width);
            }
            Assert.True(Content.GetReadOnly("L"));
            Assert.Equal(m_libraryGuid, Content.GetLibraryId(Ctx, "L"));
            // An empty library name returns info with a null LibraryName instead of throwing,
            // while an unknown name throws.
            Assert.Null(Content.GetLibraryInfo(Ctx, "").LibraryName);
            Assert.Throws<ArgumentException>(() => Content.GetLibraryInfo(Ctx, "None"));
        }

        [Fact]
        public void CategoryDomains()
        {
            // Adding a second domain to L returns 2.
            Assert.Equal(2, Content.AddCategoryDomain(Ctx, "L", "Hidden", true));
            var domains = Content.GetCategoryDomains(Ctx, "L");
            // Domains are listed in the order they were added.
            Assert.Equal(new[] { "Parts", "Hidden" }, domains.Select(d => d.Name));
            Assert.Equal(new[] { true, false }, domains.Select(d => d.IsVisible));
            // Reusing a domain name throws, whatever the visibility flag.
            Assert.Throws<ArgumentException>(() => Content.AddCategoryDomain(Ctx, "L", "Parts", true));
        }

        [Fact]
        public void Categories()
        {
            Guid root = Guid.NewGuid(), sub = Guid.NewGuid(), second = Guid.NewGuid();
            Content.AddCategory(Ctx, "L", "Parts", NewCategory(root, "Root"), Guid.Empty);
            // Sub is placed under root by root's GUID, and AddCategories puts Second at top level.
            Content.AddCategory(Ctx, "L", "Parts", NewCategory(sub, "Sub"), root);
            Content.AddCategories(Ctx, "L", "Parts", new[] { NewCategory(second, "Second") });

            var roots = Content.GetCategories(Ctx, "L", "Parts", "en");
            // Only top-level categories are listed, in the order added, with children nested under
            // Subcategories.
            Assert.Equal(new[] { "Root", "Second" }, roots.Select(c => c.DisplayName1));
            Assert.Equal("Sub", roots[0].Subcategories.Single().DisplayName1);
            Assert.Equal("Parts", roots[0].DomainName);

            // Sets display names in two languages, an icon and two attributes on root.
            Content.UpdateCategory(Ctx, "L", "Parts", root, new[] { new Value { lang = "en", Value1 = "Root" }, new Value { lang = "de", Value1 = "Wurzel" } },
                IconText(), new[] { Attribute("Color", "red"), Attribute("Size", "M") });
            // The three flags choose parameters, subcategories and attributes; with all off, those
            // lists come back null. Revision is 1 after one update.
            var bare = Content.GetCategory(Ctx, "L", "Parts", root.ToString(), "en", false, false, false);
            Assert.Null(bare.Attributes);
            Assert.Null(bare.Subcategories);
            Assert.Equal(1, bare.Revision);
            Assert.Equal("Wurzel", bare.DisplayName.Single(v => v.lang == "de").Value1);
            var full = Content.GetCategory(Ctx, "L", "Parts", root.ToString(), "en", true, true, true);
            Assert.Equal(2, full.Attributes.Length);
            Assert.Equal(sub.ToString(), full.Subcategories.Single().InternalName);
            // Asking for the category under a domain it does not belong to returns null.
            Assert.Null(Content.GetCategory(Ctx, "L", "Other", root.ToString(), "en", true, true, true));

            // Only root has an icon, so asking for root and Second returns one entry.
            var icon = Content.FindCategoryIcons(Ctx, "L", new[] { root, second }).Single();
            Assert.Equal(root, icon.InternalName);
            using (var read = new Icon(new MemoryStream(Convert.FromBase64String(icon.Icon))))
                Assert.Equal(SystemIcons.Application.Width, read.Width);
            // Passing null for the icon clears it, so no icon is found afterwards.
            Content.UpdateCategory(Ctx, "L", "Parts", root, null, null, null);
            Assert.Null(Content.FindCategoryIcons(Ctx, "L", new[] { root }));

            // Deleting root also removes Sub, leaving only Second at the top level.
            Content.DeleteCategory(Ctx, "L", "Parts", root.ToString());
            Assert.Null(Content.GetCategory(Ctx, "L", "Parts", sub.ToString(), "en", false, false, false));
            Assert.Equal(second.ToString(), Content.GetCategories(Ctx, "L", "Parts", "en").Single().InternalName);
            // Adding to an unknown domain throws, and so does deleting a category that is already
            // gone.
            Assert.Throws<ArgumentException>(() => Content.AddCategory(Ctx, "L", "None", NewCategory(Guid.NewGuid(), "X"), Guid.Empty));
            Assert.Throws<ArgumentException>(() => Content.DeleteCategory(Ctx, "L", "Parts", root.ToString()));
        }

        [Fact]
        public void CategoryParameters()
        {
            Guid root = Guid.NewGuid(), length = Guid.NewGuid(), width = Guid.NewGuid();
            Content.AddCategory(Ctx, "L", "Parts", NewCategory(root, "Root"), Guid.Empty);
            // Parameters are keyed by their GUID string within the category.
            Content.AddCategoryParameter(Ctx, "L", "Parts", root, new CategoryParameter { InternalName = length.ToString(), DisplayName1 = "Length" });
            Content.AddCategoryParameter(Ctx, "L", "Parts", root, new CategoryParameter { InternalName = width.ToString(), DisplayName1 = "Width", UnitType = "mm", isOptional = true });
            // After length is deleted, only width remains, keeping its unit and optional flag.
            Content.DeleteCategoryParameter(Ctx, "L", "Parts", root, length);

            var param = Content.GetCategory(Ctx, "L", "Parts", root.ToString(), "en", true, false, false).CategoryParameter.Single();
            Assert.Equal(new[] { width.ToString(), "Width", "mm" }, new[] { param.InternalName, param.DisplayName1, param.UnitType });
            Assert.True(param.isOptional);
            // Deleting the same parameter a second time throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Content.DeleteCategoryParameter(Ctx, "L", "Parts", root, length));
        }

        [Fact]
        public void CategoryConversionRules()
        {
            Guid nameId = Guid.NewGuid();
            var parent = NewCategory(Guid.NewGuid(), "Parent");
            // An empty DisplayNameId and empty lists are sent on purpose, to check how the
            // conversion handles them.
            parent.DisplayNameId = "";
            parent.CategoryParameter = new CategoryParameter[0];
            parent.DisplayName = new Value[0];
            var child = NewCategory(Guid.NewGuid(), "Child");
            child.DisplayNameId = nameId.ToString();
            parent.Subcategories = new[] { child };
            Content.AddCategory(Ctx, "L", "Parts", parent, Guid.Empty);
            // This root has no DisplayNameId at all, for comparison with the empty one on Parent.
            Content.AddCategory(Ctx, "L", "Parts", NewCategory(Guid.NewGuid(), "NoNameId"), Guid.Empty);

            var roots = Content.GetCategories(Ctx, "L", "Parts", "en");
            // An empty or missing DisplayNameId travels as Guid.Empty and comes back null.
            Assert.Equal(new string[] { null, null }, roots.Select(c => c.DisplayNameId));
            // A real DisplayNameId on the child survives the round trip unchanged.
            Assert.Equal(nameId.ToString(), roots[0].Subcategories[0].DisplayNameId);
            // Empty parameter and name lists come back null.
            Assert.Null(roots[0].CategoryParameter);
            Assert.Null(roots[0].DisplayName);
            // The engine dates what it adds; the child went in with no date and comes back unspecified.
            Assert.True(roots[0].LastModDateSpecified);
            Assert.False(roots[0].Subcategories[0].LastModDateSpecified);
            Assert.Equal(DateTime.MinValue, roots[0].Subcategories[0].LastModDate);

            Content.UpdateCategory(Ctx, "L", "Parts", new Guid(parent.InternalName), null, null, new[] { Attribute("Color", "red") });
            // The attribute added as "Color" is read back under the lower-case name "color".
            Assert.Equal("color", Content.GetCategory(Ctx, "L", "Parts", parent.InternalName, "en", false, false, true).Attributes.Single().Name);
        }
    }
}
