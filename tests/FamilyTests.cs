/*
 * These tests cover families in the content service. Library "L" holds the families under test,
 * and library "S" serves as the source that derived families point back to. The tests add families
 * directly, from another library or as copies, then read them back by moniker. They also check
 * that caller-supplied revisions, dirty flags, derived-family links and deletions behave as
 * expected. Each test uses fresh GUIDs, so result order depends only on what that test inserts.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace CCServerProxies.Desktop.Tests
{
    public class FamilyTests : Host
    {
        /// <summary>
        /// Calls that take a numeric library id get m_source.Id, and calls that take a library GUID
        /// get m_source.LibraryGuid. Every link reports the source by its LibraryGuid either way.
        /// </summary>
        private readonly KnowledgeLibrary.KnowledgeLibrary m_source;

        public FamilyTests()
        {
            AddLibrary("L");
            m_source = AddLibrary("S");
        }

        [Fact]
        public void Families()
        {
            // srcFamily and srcRevision are arbitrary GUIDs that the links only record; no family
            // with them is added to "S" in this test.
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid(), srcFamily = Guid.NewGuid(), srcRevision = Guid.NewGuid();
            var added = Content.AddFamily(Ctx, "L", "en", a, 0, Guid.Empty, Guid.Empty, false,
                new[] { Aspect("DisplayName"), Aspect("Blob", "0", "bin") }, new[] { Text("Bolt"), new byte[] { 1, 2 } });
            Assert.Equal(a, added.FamilyId);
            // b names its source by numeric library id and is active. c, on the next line, names
            // the same source by library GUID, has no aspects and is inactive.
            Content.AddFamily(Ctx, "L", "en", b, m_source.Id, srcFamily, srcRevision, true, new[] { Aspect("DisplayName") }, new[] { Text("Nut") });
            Content.AddFamilyFromLibrary(Ctx, "L", "en", c, m_source.LibraryGuid, srcFamily, srcRevision, false, null, null);
            // Links come back only for b and c, in that order; a is skipped because it has no
            // source.
            var links = Content.GetDerivedFamilyLinksByFamilyMonikers(Ctx, "L", new[] { a, b, c });
            Assert.Equal(new[] { b, c }, links.Select(l => l.Id));
            Assert.All(links, l => Assert.Equal(new[] { m_source.LibraryGuid, srcFamily, srcRevision }, new[] { l.SrcLibrary, l.SrcMoniker, l.SrcRevisionId }));
            Assert.Equal(new[] { true, false }, links.Select(l => l.Active));

            Guid revision = Guid.NewGuid();
            // The caller chooses the new revision, and the returned family and GetObjectVersion
            // both report it.
            var updated = Content.UpdateFamily(Ctx, "L", "en", a, revision, new[] { Aspect("DisplayName") }, new[] { Text("Bolt M8") });
            Assert.Equal(revision, updated.RevisionId);
            Assert.Equal(revision, Content.GetObjectVersion(Ctx, "L", a, null, null));
            byte[] data;
            // Only the out bytes are checked; they decode as UTF-8 to the text last written.
            Content.GetFamilyAspect(Ctx, "L", a, "DisplayName", "0", out data);
            Assert.Equal("Bolt M8", Encoding.UTF8.GetString(data));

            Assert.Equal(b, Content.GetFamilyByMoniker(Ctx, "L", b).FamilyId);
            // Results follow the requested order and skip unknown monikers: asking for c, an
            // unknown GUID and a yields c then a.
            Assert.Equal(new[] { c, a }, Content.GetFamiliesByMonikers(Ctx, "L", new[] { c, Guid.NewGuid(), a }).Select(f => f.FamilyId));
            Assert.Equal(new[] { a, b, c }, Content.GetAllFamilies(Ctx, "L"));
            // Adding a moniker the library already holds throws ArgumentException.
            Assert.Throws<ArgumentException>(() => AddFamily("L", b));

            // Once deleted, the family reads as null, its version reads as Guid.Empty, and a
            // second delete throws.
            Content.DeleteFamily(Ctx, "L", a);
            Assert.Null(Content.GetFamilyByMoniker(Ctx, "L", a));
            Assert.Equal(Guid.Empty, Content.GetObjectVersion(Ctx, "L", a, null, null));
            Assert.Throws<ArgumentException>(() => Content.DeleteFamily(Ctx, "L", a));
        }

        [Fact]
        public void PendingUpdates()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            AddFamily("L", a, "DisplayName", "Bolt");
            AddFamily("L", b, "DisplayName", "Nut");
            // Both newly added families count as needing an update.
            Assert.Equal(2, Content.NeedsUpdate(Ctx, "L"));
            Assert.Equal(2, Content.GetAllDirtyFamilies(Ctx, "L").Length);

            // The table-of-contents version is taken before CompleteUpdate so the test can show
            // that completing changes it.
            Guid version = Content.GetTableOfContentsVersion(Ctx, "L");
            Content.CompleteUpdate(Ctx, "L");
            Assert.Equal(0, Content.NeedsUpdate(Ctx, "L"));
            Assert.Empty(Content.GetAllDirtyFamilies(Ctx, "L"));
            Assert.NotEqual(version, Content.GetTableOfContentsVersion(Ctx, "L"));

            // Adding an aspect to b makes b alone dirty again, so the count goes from 0 to 1.
            Content.AddFamilyAspect(Ctx, "L", b, Guid.NewGuid(), "Weight", "0", "text", Text("5"));
            Assert.Equal(b, Content.GetAllDirtyFamilies(Ctx, "L").Single().FamilyId);
            Assert.Equal(1, Content.NeedsUpdate(Ctx, "L"));
        }

        [Fact]
        public void FamilyAspects()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            Content.AddFamily(Ctx, "L", "en", a, 0, Guid.Empty, Guid.Empty, false,
                new[] { Aspect("Blob", "0", "bin"), Aspect("Blob", "1", "bin"), Aspect("DisplayName") }, new[] { new byte[] { 1 }, new byte[] { 2 }, Text("Bolt") });
            AddFamily("L", b, "Blob", "b");

            byte[][] blobs;
            // blobs runs parallel to the returned aspects; each key is the aspect name joined with
            // its index, e.g. "Blob0".
            var all = Content.GetAllFamilyAspects(Ctx, "L", a, out blobs);
            Assert.Equal(new[] { "Blob0", "Blob1", "DisplayName0" }, all.Select(x => x.AspectName + x.Index));
            Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 2 }, Text("Bolt") }, blobs);
            // An aspect declared with only a name was stored with format "text".
            Assert.Equal("text", Content.GetFamilyAspects(Ctx, "L", a, new[] { "DisplayName" }, out blobs).Single().Format);
            Assert.Equal(Text("Bolt"), blobs.Single());
            // Asking for b then a returns b's one Blob and then a's two, three in all, with data
            // in that same order.
            Assert.Equal(3, Content.GetFamilyAspectsByMonikers(Ctx, "L", new[] { b, a }, "Blob", out blobs).Length);
            Assert.Equal(new[] { Text("b"), new byte[] { 1 }, new byte[] { 2 } }, blobs);
            // Names are listed once each, so a's two Blob indexes give a single "Blob".
            Assert.Equal(new[] { "Blob", "DisplayName" }, Content.GetFamilyAspectNamesByMoniker(Ctx, "L", a, null, null, null));
            Assert.Equal(new[] { "0", "1" }, Content.GetFamilyAspectIndexNamesByMoniker(Ctx, "L", a, null, null, null, "Blob"));

            Guid revision = Guid.NewGuid();
            // As with UpdateFamily, the caller supplies the revision and the returned family
            // carries it.
            Assert.Equal(revision, Content.DeleteFamilyAspect(Ctx, "L", a, revision, "Blob", "0").RevisionId);
            byte[] data;
            // A missing aspect yields null both as the return value and in the out data.
            Assert.Null(Content.GetFamilyAspect(Ctx, "L", a, "Blob", "0", out data));
            Assert.Null(data);
            // When no aspect matches, the result is null rather than an empty array, and so is the
            // out array.
            Assert.Null(Content.GetFamilyAspects(Ctx, "L", a, new[] { "None" }, out blobs));
            Assert.Null(blobs);
            Assert.Throws<ArgumentException>(() => Content.DeleteFamilyAspect(Ctx, "L", a, revision, "Blob", "0"));
        }

        [Fact]
        public void DerivedFamilies()
        {
            Guid source = Guid.NewGuid();
            AddFamily("S", source, "DisplayName", "Bolt");
            // The source's current revision is read so the new link can be checked against it.
            Guid sourceRevision = Content.GetObjectVersion(Ctx, "S", source, null, null);

            // AddDerivedFamily is given the source library's numeric id and the source moniker. It
            // returns a new family with its own moniker and a copy of the source's aspects.
            var derived = Content.AddDerivedFamily(Ctx, "L", m_source.Id, source);
            Assert.NotEqual(source, derived.FamilyId);
            byte[] data;
            Content.GetFamilyAspect(Ctx, "L", derived.FamilyId, "DisplayName", "0", out data);
            Assert.Equal(Text("Bolt"), data);
            var link = Content.GetDerivedFamilyLinksByFamilyMonikers(Ctx, "L", new[] { derived.FamilyId }).Single();
            Assert.Equal(new[] { derived.FamilyId, m_source.LibraryGuid, source, sourceRevision }, new[] { link.Id, link.SrcLibrary, link.SrcMoniker, link.SrcRevisionId });
            // A derived link starts active, with all three source fields flagged as specified.
            Assert.True(link.Active && link.SrcLibrarySpecified && link.SrcMonikerSpecified && link.SrcRevisionIdSpecified);

            Guid newRevision = Guid.NewGuid();
            // The update records the given source revision and the active flag. It also changes
            // the derived family's own version.
            link = Content.UpdateDerivedFamilyLink(Ctx, "L", derived.FamilyId, m_source.Id, newRevision, false);
            Assert.Equal(newRevision, link.SrcRevisionId);
            Assert.False(link.Active);
            Assert.NotEqual(derived.RevisionId, Content.GetObjectVersion(Ctx, "L", derived.FamilyId, null, null));

            Content.DeleteDerivedFamilyLink(Ctx, "L", derived.FamilyId);
            // Once the link is deleted, the query returns an empty collection, not null, even when
            // an unknown moniker is included.
            Assert.Empty(Content.GetDerivedFamilyLinksByFamilyMonikers(Ctx, "L", new[] { derived.FamilyId, Guid.NewGuid() }));
            // With the link gone, deleting or updating it again throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Content.DeleteDerivedFamilyLink(Ctx, "L", derived.FamilyId));
            Assert.Throws<ArgumentException>(() => Content.UpdateDerivedFamilyLink(Ctx, "L", derived.FamilyId, m_source.Id, newRevision, true));
        }
    }
}
