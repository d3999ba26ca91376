// Stand-in for the content-library engine, which can't be had here: its knowledge library records.
using System;
using System.Collections;

namespace Connectivity.Core.Objects
{
    public class KnowledgeLibrary
    {
        public long Id;
        public string DatabaseName;
        public Guid LibraryGuid;
        public DateTime CreateDate;
        public long CreateUser;
        public string FullPath;
        public long DbSize;
        public int DbVersion;
    }

    public class LibraryPartition
    {
        public string DispName;
        public string Id;
        public ArrayList UpdateAssociations;
    }
}
