/*
 * These tests cover the library registry. Libraries added under the signed-in folder are found by
 * GUID, id, name and partition, then deleted by id or name. The tests also check that the factory
 * follows the sign-in context it is given. Upkeep calls (vacuum, analyze, migrate, internal
 * options) are checked for their effect on the reported size and for their handling of unknown
 * names.
 */
using System;
using System.IO;
using System.Linq;
using CCServerProxies.Desktop;
using Xunit;

namespace CCServerProxies.Desktop.Tests
{
    public class KnowledgeLibraryTests : Host
    {
        [Fact]
        public void KnowledgeLibraries()
        {
            var a = AddLibrary("A");
            var b = AddLibrary("B");
            // Each library lives in a folder named after it under Folder, in partition "DC", at
            // DbVersion 1.
            Assert.Equal(Path.Combine(Folder, "A"), a.FullPath);
            Assert.Equal("DC", a.PartitionId);
            Assert.Equal(1, a.DbVersion);
            // Ids are handed out in sequence in the order libraries are added.
            Assert.Equal(a.Id + 1, b.Id);

            // Results follow the order of the requested GUIDs, and the unknown GUID is skipped.
            Assert.Equal(new[] { "B", "A" }, Libraries.FindKnowledgeLibraries(Ctx, new[] { b.LibraryGuid, Guid.NewGuid(), a.LibraryGuid }, "DC").Select(l => l.Name));
            Assert.Equal("A", Libraries.FindKnowledgeLibrariesByIds(Ctx, new[] { a.Id }).Single().Name);
            Assert.Equal("B", Libraries.FindKnowledgeLibrariesByNames(Ctx, new[] { "B" }).Single().Name);
            Assert.Equal(2, Libraries.FindKnowledgeLibrariesByPartitionId(Ctx, "DC").Length);
            Assert.Equal(new[] { "A", "B" }, Libraries.GetAllKnowledgeLibraries(Ctx).Select(l => l.Name));
            Assert.Equal("DC", Libraries.GetAllLibraryPartitions(Ctx).Single().Id);
            // A second library with an existing name throws ArgumentException.
            Assert.Throws<ArgumentException>(() => AddLibrary("A"));
            // When no library matches, the result is null, not an empty array.
            Assert.Null(Libraries.FindKnowledgeLibrariesByNames(Ctx, new[] { "C" }));

            Libraries.DeleteLibraryById(Ctx, a.Id);
            Libraries.DeleteLibraryByName(Ctx, "B");
            // Once every library is deleted, the full listing is null.
            Assert.Null(Libraries.GetAllKnowledgeLibraries(Ctx));
            Assert.Throws<ArgumentException>(() => Libraries.DeleteLibraryByName(Ctx, "B"));
        }

        [Fact]
        public void FactoryPointsAtTheFolderOfTheLatestSignIn()
        {
            AddLibrary("A");
            // A sign-in to a different folder sees none of the libraries, while the factory built
            // from Ctx still finds A.
            var other = SecurityServiceMethods.SignIn(Folder + "-other");
            Assert.Null(KnowledgeLibraryProvider.Factory(other).GetAllKnowledgeLibraries(other));
            Assert.Single(KnowledgeLibraryProvider.Factory(Ctx).GetAllKnowledgeLibraries(Ctx));
        }

        [Fact]
        public void LibraryUpkeep()
        {
            var a = AddLibrary("A");
            Guid family = Guid.NewGuid();
            Content.AddFamily(Ctx, "A", "en", family, 0, Guid.Empty, Guid.Empty, false, new[] { Aspect("Blob", "0", "bin") }, new[] { new byte[300] });
            Libraries.VacuumDatabase(Ctx, "A");
            // After vacuum, DbSize is 300, the size of the one blob. After another 100 bytes plus
            // analyze and migrate, it is 400.
            Assert.Equal(300, Libraries.FindKnowledgeLibrariesByIds(Ctx, new[] { a.Id })[0].DbSize);
            Content.AddFamilyAspect(Ctx, "A", family, Guid.NewGuid(), "Blob", "1", "bin", new byte[100]);
            Libraries.AnalyzeDatabase(Ctx, "A");
            Libraries.MigrateKnowledgeLibrary(Ctx, "A");
            Assert.Equal(400, Libraries.FindKnowledgeLibrariesByIds(Ctx, new[] { a.Id })[0].DbSize);

            // Each upkeep call throws ArgumentException for a library name that does not exist.
            Assert.Throws<ArgumentException>(() => Libraries.AnalyzeDatabase(Ctx, "None"));
            Assert.Throws<ArgumentException>(() => Libraries.VacuumDatabase(Ctx, "None"));
            Assert.Throws<ArgumentException>(() => Libraries.MigrateKnowledgeLibrary(Ctx, "None"));
            // A failed call has left its library scope: the folder's libraries are still in reach.
            Assert.Single(Libraries.GetAllKnowledgeLibraries(Ctx));

            // A named option is accepted, and an empty option name is refused with false.
            Assert.True(Libraries.SetInternalOption("cache", "on"));
            Assert.False(Libraries.SetInternalOption("", "on"));
        }
    }
}
