/*
 * Declares the contract for managing knowledge libraries and their partitions, along with the
 * KnowledgeLibrary and LibraryPartition records it returns. Every call except SetInternalOption
 * takes a SecurityContext, and a library is addressed by Guid with a partition id, by numeric id
 * or by name.
 */
using System;
using CCServerProxies.Security;

namespace CCServerProxies.KnowledgeLibrary
{
    /// <summary>
    /// The knowledge library provider as a host sees it.
    /// </summary>
    public interface Interface
    {
        KnowledgeLibrary AddKnowledgeLibrary(SecurityContext secCtxt, string libraryName, Guid libraryGuid, string partitionId);
        void DeleteLibraryById(SecurityContext secCtxt, Int64 libraryId);
        void DeleteLibraryByName(SecurityContext secCtxt, string libraryName);
        KnowledgeLibrary[] FindKnowledgeLibraries(SecurityContext secCtxt, Guid[] libraryGuids, string partitionId);
        KnowledgeLibrary[] FindKnowledgeLibrariesByIds(SecurityContext secCtxt, Int64[] ids);
        KnowledgeLibrary[] FindKnowledgeLibrariesByNames(SecurityContext secCtxt, string[] libnames);
        KnowledgeLibrary[] FindKnowledgeLibrariesByPartitionId(SecurityContext secCtxt, string partitionId);
        KnowledgeLibrary[] GetAllKnowledgeLibraries(SecurityContext secCtxt);
        LibraryPartition[] GetAllLibraryPartitions(SecurityContext secCtxt);
        void AnalyzeDatabase(SecurityContext secCtxt, string libraryName);
        void VacuumDatabase(SecurityContext secCtxt, string libraryName);
        bool SetInternalOption(string key, string value);
        void MigrateKnowledgeLibrary(SecurityContext secCtxt, string libraryName);
    }

    /// <summary>
    /// One library's record, holding both a numeric Id and a LibraryGuid, which match the two ways
    /// the interface deletes and finds libraries, plus its partition, file path, size and database
    /// version.
    /// </summary>
    public class KnowledgeLibrary
    {
        public long Id;
        public string Name;
        public Guid LibraryGuid;
        public DateTime CreateDate;
        public long CreateUserId;
        public string PartitionId;
        public string FullPath;
        public long DbSize;
        public int DbVersion;
    }

    public class LibraryPartition
    {
        public string DispName;
        public string Id;
        public string[] UpdateAssocArray;
    }
}
