// Stand-in for the content-library engine, which can't be had here: its table-of-contents records.
using System;
using System.Collections;

namespace Connectivity.Content.Objects.TOC
{
    public class TableOfContents
    {
        public ArrayList Categories;
        public ArrayList Families;
        public ArrayList Libraries;
        public string Lang;
    }

    public class Category
    {
        public string DisplayName;
        public ArrayList Families;
        public bool? Hidden;
        public Guid CategoryId;
        public Guid LibraryId;
        public string RefName;
        public ArrayList Parameters;
        public Guid RevisionId;
        public string SpecialAuthoring;
        public ArrayList SubCategories;
        public DateTime LastModified;
    }

    public class Family
    {
        public string Description;
        public string DisplayName;
        public int? HealthStatus;
        public Guid FamilyId;
        public DateTime LastModified;
        public Guid LibraryId;
        public string Manufacturer;
        public Guid RevisionId;
        public string StandardsOrg;
        public Guid SourceLibId;
        public Guid SourceRevId;
        public Guid SourceFamilyId;
        public bool SourceActive;
    }

    public class CategoryParameter
    {
        public bool AppliesToMember;
        public bool DefOnly;
        public string DisplayName;
        public bool Indexed;
        public Guid CatParamId;
        public string RefName;
        public bool Optional;
        public bool Repeatable;
        public ArrayList SubParameters;
        public string UnitType;
        public Guid BaseParamId;
        public bool Localized;
        public string DataType;
    }

    public class FamilyRef
    {
        public Guid FamilyId;
    }

    public class Library
    {
        public string DisplayName;
        public Guid LibraryId;
        public Guid RevisionId;
    }
}
