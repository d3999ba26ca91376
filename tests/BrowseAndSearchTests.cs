/*
 * Tests browsing, search and table-of-contents conversion against one fixture that the constructor
 * builds through the Content entry points: two libraries, two category domains, a three-level
 * category chain with parameters and attributes, two plain families and one family derived from
 * the second library. xUnit makes a new instance for each test, so every test gets fresh GUIDs and
 * a newly built fixture. Each test then makes one or a few Content calls and checks ordering,
 * filtering, localization, or which optional "Specified" flags are set. Tests that add data, such
 * as RowValues, do so on top of this fixture.
 */
using System;
using System.Linq;
using System.Xml;
using CCServerProxies.Content;
using Xunit;
using static CCServerProxies.Desktop.Tests.LibraryContentTests;

namespace CCServerProxies.Desktop.Tests
{
    /// <summary>
    /// Library L: in domain Parts, Root (parameter P1 with sub-parameter P1a) above Child
    /// (parameter P2 on P1) above Grandchild, and Empty; in the hidden domain, Hidden. Bolt is in
    /// Child, Nut in Root, Washer in Child, derived from library S.
    /// </summary>
    public class BrowseAndSearchTests : Host
    {
        /// <summary>
        /// Every test queries library L by the name "L". m_source is library S, which holds the
        /// family that Washer is derived from; its ids are needed for the merged table of contents
        /// and for the source fields.
        /// </summary>
        private readonly KnowledgeLibrary.KnowledgeLibrary m_library, m_source;
        /// <summary>
        /// R, C, G, E and H are the ids passed to NewCategory for Root, Child, Grandchild, Empty
        /// and Hidden.
        /// </summary>
        private readonly Guid R = Guid.NewGuid(), C = Guid.NewGuid(), G = Guid.NewGuid(), E = Guid.NewGuid(), H = Guid.NewGuid();
        /// <summary>
        /// These serve as parameter internal names and as attribute or property names through
        /// ToString, so each test sees names it can compare with these values.
        /// </summary>
        private readonly Guid P1 = Guid.NewGuid(), P1a = Guid.NewGuid(), P2 = Guid.NewGuid(), Weight = Guid.NewGuid(), Color = Guid.NewGuid();
        /// <summary>
        /// Washer has no initializer because it is the id that AddDerivedFamily returns in the
        /// constructor. That id differs from Source, the family's id in S.
        /// </summary>
        private readonly Guid Bolt = Guid.NewGuid(), Nut = Guid.NewGuid(), Washer, Source = Guid.NewGuid();

        public BrowseAndSearchTests()
        {
            m_library = AddLibrary("L");
            m_source = AddLibrary("S");
            Content.AddCategoryDomain(Ctx, "L", "Parts", false);
            // Passing true puts Hidden's categories in this domain, and the table of contents
            // reports those categories as hidden. Parts is passed false, so its categories are not
            // reported as hidden.
            Content.AddCategoryDomain(Ctx, "L", "Hidden", true);
            var root = NewCategory(R, "Root");
            // The German name makes a "de" request show "Wurzel" for Root, both in the table of
            // contents and in the category path.
            root.DisplayName = new[] { new Value { lang = "de", Value1 = "Wurzel" } };
            // Root's red Color is read back in PropertyValues. Child has no Color of its own and
            // gets null there.
            root.Attributes = new[] { Attribute(Color.ToString(), "red") };
            // P1 sets three flags, so its converted form has those Specified flags set. P1 also
            // gets a blue Color and the sub-parameter P1a. It leaves NoIndex unset, so it converts
            // as indexed.
            root.CategoryParameter = new[]
            {
                new CategoryParameter { InternalName = P1.ToString(), isDefOnly = true, isOptional = true, isLocalizable = true,
                    Attributes = new[] { Attribute(Color.ToString(), "blue") }, CategoryParameter1 = new[] { new CategoryParameter { InternalName = P1a.ToString() } } },
            };
            // Guid.Empty as the parent makes Root a top-level category of its domain.
            Content.AddCategory(Ctx, "L", "Parts", root, Guid.Empty);
            var child = NewCategory(C, "Child");
            // BaseParamName links P2 to P1 and shows up as UsesDefinition. NoIndex makes P2
            // convert with IndexedSearch false.
            child.CategoryParameter = new[] { new CategoryParameter { InternalName = P2.ToString(), BaseParamName = P1.ToString(), NoIndex = true } };
            Content.AddCategory(Ctx, "L", "Parts", child, R);
            Content.AddCategory(Ctx, "L", "Parts", NewCategory(G, "Grandchild"), C);
            Content.AddCategory(Ctx, "L", "Parts", NewCategory(E, "Empty"), Guid.Empty);
            Content.AddCategory(Ctx, "L", "Hidden", NewCategory(H, "Hidden"), Guid.Empty);
            // After the library name and id, the arguments come as name/value pairs. Bolt's Weight
            // of 12 against Nut's 5 drives every operator case in the theory.
            AddFamily("L", Bolt, "Category", C.ToString(), "DisplayName", "Bolt", "Manufacturer", "Acme", Weight.ToString(), "12");
            AddFamily("L", Nut, "Category", R.ToString(), "DisplayName", "Nut", Weight.ToString(), "5");
            // This family lives in S. Its derived copy in L is listed under Child next to Bolt.
            AddFamily("S", Source, "Category", C.ToString(), "DisplayName", "Washer");
            Washer = Content.AddDerivedFamily(Ctx, "L", m_source.Id, Source).FamilyId;
        }

        [Fact]
        public void TableOfContents()
        {
            // With "de", Root appears as Wurzel; categories without a German name keep their
            // internal display name.
            var toc = Content.GetTableOfContents2(Ctx, "L", "de");
            Assert.Equal("de", toc.lang);
            Assert.Equal(m_library.LibraryGuid, toc.Libraries.Single().InternalName);
            // Only top-level categories are listed here, across both domains. Child and Grandchild
            // appear only as subcategories.
            Assert.Equal(new[] { "Wurzel", "Empty", "Hidden" }, toc.Categories.Select(c => c.DisplayName));
            Assert.True(toc.Categories[2].Hidden && toc.Categories[2].HiddenSpecified);
            var root = toc.Categories[0];
            // Root holds only Nut directly; Bolt and the derived Washer sit one level down in
            // Child.
            Assert.Equal(Nut, root.Families.Single().InternalName);
            Assert.Equal(new[] { Bolt, Washer }, root.SubCategories.Single().Families.Select(f => f.InternalName));
            Assert.Equal(P1a, root.Parameters.Single().SubParameters.Single().InternalName);
            // Child's parameter P2 refers back to P1 through UsesDefinition.
            Assert.Equal(P1, root.SubCategories[0].Parameters.Single().UsesDefinition);
            // The time is a four-digit year, month and day, a space, then hours, minutes and
            // seconds, ending in Z with no fraction.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\dZ$", root.VersionTime);

            // The flat family list holds every family of L, including the derived Washer.
            Assert.Equal(new[] { "Bolt", "Nut", "Washer" }, toc.Families.Select(f => f.DisplayName));
            Assert.Equal("Acme", toc.Families[0].Manufacturer);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\dZ$", toc.Families[0].LastModifiedTime);
            var washer = toc.Families[2];
            // The derived family carries S's library GUID, the source family id, and a revision
            // equal to the object version of the source family in S.
            Assert.Equal(new[] { m_source.LibraryGuid, Source, Content.GetObjectVersion(Ctx, "S", Source, null, null) }, new[] { washer.FromSource, washer.SourceMoniker, washer.SourceRevisionId });
            Assert.True(washer.SourceActive);
        }

        [Fact]
        public void MergedTableOfContents()
        {
            // The merge takes numeric library ids, not names, and lists libraries in the order the
            // ids are given.
            var toc = Content.GetMergedTableOfContents(Ctx, "en", new[] { m_library.Id, m_source.Id });
            Assert.Equal(new[] { "L", "S" }, toc.Libraries.Select(l => l.DisplayName));
            // Washer appears twice: once as the derived copy in L and once as the original in S.
            // The next line tells the two copies apart by their Library.
            Assert.Equal(new[] { "Bolt", "Nut", "Washer", "Washer" }, toc.Families.Select(f => f.DisplayName));
            Assert.Equal(new[] { m_library.LibraryGuid, m_source.LibraryGuid }, toc.Families.Skip(2).Select(f => f.Library));
            // Three is the number of L's top-level categories, so S adds no top-level categories
            // here.
            Assert.Equal(3, toc.Categories.Length);
        }

        [Fact]
        public void CategoryBrowsing()
        {
            // With this filter, categories without families below them drop out. Empty and Hidden
            // go from the roots, Grandchild goes from Root's descendants, and Root stays because
            // of Nut.
            var nonEmpty = new DBFilter { filterEmptyCategories = true };
            Assert.Equal(new[] { R, E, H }, Content.GetCategoryRoots(Ctx, "L", null));
            Assert.Equal(new[] { R }, Content.GetCategoryRoots(Ctx, "L", nonEmpty));
            Assert.Equal(new[] { C }, Content.GetCategoriesByParent(Ctx, "L", R, false, null));
            // Passing true returns all descendants, nearest first, instead of only direct
            // children.
            Assert.Equal(new[] { C, G }, Content.GetCategoriesByParent(Ctx, "L", R, true, null));
            Assert.Equal(new[] { C }, Content.GetCategoriesByParent(Ctx, "L", R, true, nonEmpty));
            Assert.Equal(C, Content.GetParentCategory(Ctx, "L", G));
            // A top-level category yields Guid.Empty as its parent.
            Assert.Equal(Guid.Empty, Content.GetParentCategory(Ctx, "L", R));
            Assert.Equal(new[] { Bolt, Washer }, Content.GetFamiliesByCategory(Ctx, "L", C, null));
            Assert.Equal(new[] { C }, Content.GetCategoriesByFamily(Ctx, "L", Bolt));
            // The path joins display names in the requested language with "/", from the root down
            // to the family's category.
            Assert.Equal("Wurzel/Child", Content.GetCategoryTreeByFamily(Ctx, "L", Bolt, 0, "de"));
            // With false, only a category's own parameters are listed. With true at Grandchild,
            // which has none, the list shows inherited ones nearest first: P2 from Child, then P1
            // from Root.
            Assert.Equal(new[] { P2 }, Content.GetCategoryParametersByCategory(Ctx, "L", C, false));
            Assert.Equal(new[] { P2, P1 }, Content.GetCategoryParametersByCategory(Ctx, "L", G, true));
            // This lists the sub-parameters of P1.
            Assert.Equal(new[] { P1a }, Content.GetCategoryParametersByParameter(Ctx, "L", P1));
        }

        [Fact]
        public void PropertyValues()
        {
            // There is one value per pair of category and property, with null where the attribute
            // is missing. Child does not inherit Root's Color.
            Assert.Equal(new[] { "red", null }, Content.GetCategoryPropertyValues(Ctx, "L", new[] { R, C }, new[] { Color }, "en"));
            // Values come family by family, each in property order: Bolt Weight 12, Bolt Color
            // null, Nut Weight 5, Nut Color null.
            Assert.Equal(new[] { "12", null, "5", null }, Content.GetFamilyPropertyValues(Ctx, "L", new[] { Bolt, Nut }, new[] { Weight, Color }, "en"));
            // P1a has no Color of its own and does not take P1's.
            Assert.Equal(new[] { "blue", null }, Content.GetCategoryParameterPropertyValues(Ctx, "L", new[] { P1, P1a }, new[] { Color }, "en"));
        }

        [Fact]
        public void RowValues()
        {
            // This writes one aspect for each family, row and parameter, 2×2×2 = 8 in all. The
            // skipped Nut/r1/P2 leaves 7, which the next call must return. Each aspect is indexed
            // by the row name, uses the format "Length", and stores the text "row/param".
            foreach (var family in new[] { Bolt, Nut })
                foreach (var row in new[] { "r0", "r1" })
                    foreach (var param in new[] { P1, P2 })
                        if (family != Nut || row != "r1" || param != P2)
                            Content.AddFamilyAspect(Ctx, "L", family, Guid.NewGuid(), param.ToString(), row, "Length", Text(row + "/" + param));

            var values = Content.GetFamilyRowCatParams(Ctx, "L", new[] { Bolt, Nut }, new[] { "r0", "r1" }, new[] { P1, P2 }, "en");
            Assert.Equal(7, values.Length);
            var last = values.Last();
            // The results run in family, row, then parameter order, so Nut/r1/P1 comes last
            // because Nut/r1/P2 is absent. Its stored text comes back as the value and "Length" as
            // the valueType.
            Assert.Equal(new object[] { Nut, "r1", P1, 1, "r1/" + P1, "Length" }, new object[] { last.familyId, last.rowId, last.categoryParameterId, last.index, last.value, last.valueType });
        }

        private QueryConstraint Constraint(string property, QueryOperator op, string value)
        {
            return new QueryConstraint { property = property, @operator = op, value = value };
        }

        /// <summary>
        /// maxResults of 0 means no limit, while 2 keeps the first two. The ids come from the id
        /// attribute of each top-level "family" element, in document order.
        /// </summary>
        private Guid[] Find(int maxResults, bool recurse, params QueryConstraint[] constraints)
        {
            // The return fields are empty, so each result element only carries its id.
            var query = new ContentQuery { constraintFields = constraints, returnFields = new QueryReturn[0], maxResults = maxResults };
            return Content.Search(Ctx, "L", query, recurse).SelectNodes("family").Cast<XmlElement>().Select(f => new Guid(f.GetAttribute("id"))).ToArray();
        }

        [Fact]
        public void Search()
        {
            var query = new ContentQuery
            {
                constraintFields = new[] { Constraint(Weight.ToString(), QueryOperator.Gt, "6"), Constraint("DisplayName", QueryOperator.Contains, "ol") },
                returnFields = new[] { new QueryReturn { property = "DisplayName", propertyAlias = "Name" }, new QueryReturn { property = "Manufacturer" } },
            };
            var found = (XmlElement)Content.Search(Ctx, "L", query, false).SelectSingleNode("family");
            Assert.Equal(Bolt.ToString(), found.GetAttribute("id"));
            // Each return field becomes a property element, named by its alias if it has one and
            // by the property name otherwise, in the order the fields are given.
            Assert.Equal("<property name=\"Name\">Bolt</property><property name=\"Manufacturer\">Acme</property>", found.InnerXml);

            Assert.Equal(new[] { Bolt, Nut, Washer }, Find(0, false));
            Assert.Equal(new[] { Bolt, Nut }, Find(2, false));
            // Without recursion, a Category constraint matches only families placed directly in
            // Root.
            Assert.Equal(new[] { Nut }, Find(0, false, Constraint("Category", QueryOperator.Eq, R.ToString())));
            // With recursion, families in Root's subcategories match too, which brings in Bolt and
            // the derived Washer from Child.
            Assert.Equal(new[] { Bolt, Nut, Washer }, Find(0, true, Constraint("Category", QueryOperator.Eq, R.ToString())));
        }

        [Fact]
        public void TocConversionRules()
        {
            var toc = Content.GetTableOfContents2(Ctx, "L", "en");
            // Root is not hidden, so its Hidden flag stays unspecified instead of being sent as
            // false.
            Assert.False(toc.Categories[0].HiddenSpecified);
            // Only the derived Washer, the third family, has its four source fields marked as
            // specified.
            Assert.Equal(new[] { false, false, true }, toc.Families.Select(f => f.FromSourceSpecified && f.SourceMonikerSpecified && f.SourceRevisionIdSpecified && f.SourceActiveSpecified));
            var p1 = toc.Categories[0].Parameters[0];
            var p2 = toc.Categories[0].SubCategories[0].Parameters[0];
            // P1 set all three flags and left NoIndex unset, so these are specified and it is
            // searchable. With no base parameter, UsesDefinition stays unspecified. P2, below, is
            // the reverse in every position.
            Assert.Equal(new[] { true, true, true, true, false }, new[] { p1.DefinitionOnlySpecified, p1.OptionalSpecified, p1.ValueLocalizedSpecified, p1.IndexedSearch, p1.UsesDefinitionSpecified });
            Assert.Equal(new[] { false, false, false, false, true }, new[] { p2.DefinitionOnlySpecified, p2.OptionalSpecified, p2.ValueLocalizedSpecified, p2.IndexedSearch, p2.UsesDefinitionSpecified });
        }

        /// <summary>
        /// Bolt weighs 12 and Nut 5, so each row gives the expected matches. For example, Lt "12"
        /// matches only Nut, Gte "5" matches both, and Contains "2" matches Bolt's "12" as text.
        /// </summary>
        [Theory]
        [InlineData(QueryOperator.Eq, "12", true, false)]
        [InlineData(QueryOperator.Ne, "12", false, true)]
        [InlineData(QueryOperator.Gt, "5", true, false)]
        [InlineData(QueryOperator.Gte, "5", true, true)]
        [InlineData(QueryOperator.Lt, "12", false, true)]
        [InlineData(QueryOperator.Lte, "5", false, true)]
        [InlineData(QueryOperator.Contains, "2", true, false)]
        [InlineData(QueryOperator.NotContains, "2", false, true)]
        public void EachQueryOperatorReachesTheEngine(QueryOperator op, string value, bool bolt, bool nut)
        {
            var found = Find(0, false, Constraint(Weight.ToString(), op, value));
            // Only Bolt and Nut are checked. Washer has no Weight, so its membership is not
            // asserted.
            Assert.Equal(new[] { bolt, nut }, new[] { found.Contains(Bolt), found.Contains(Nut) });
        }
    }
}
