// Stand-in for the content-library engine, which can't be had here: its content records.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Connectivity.Content.Objects
{
    public class Category
    {
        public class CategoryAttribute
        {
            public string Name;
            public string Value;

            public CategoryAttribute(string name, string value)
            {
                Name = name;
                Value = value;
            }
        }

        public StringDictionary Attributes;
        public CategoryParameter[] ParametersArray;
        public LocalizedNameDictionary DisplayNames;
        public string DisplayName;
        public Guid DisplayNameId;
        public string DomainName;
        public System.Drawing.Icon Icon;
        public short Id;
        public string InternalName;
        public bool IsDomainCategory;
        public DateTime LastModified;
        public int Revision;
        public CategoryList Subcategories;
    }

    public class CategoryList : ArrayList
    {
    }

    public class CategoryIcon
    {
        public string Icon;
        public long Id;
        public Guid CategoryId;
    }

    public class CategoryParameter
    {
        public StringDictionary Attributes;
        public string BaseParamName;
        public CategoryParameter[] SubParametersArray;
        public LocalizedNameDictionary DisplayNames;
        public string DisplayName;
        public Guid DisplayNameId;
        public string InternalName;
        public bool IsDefinitionOnly;
        public bool IsLocalizable;
        public bool IsModifier;
        public bool IsOptional;
        public bool NoIndex;
        public string Type;
    }

    public class CategoryParameterValue
    {
        public Guid FamilyId;
        public string RowId;
        public string Val;
        public string ValType;
        public Guid CategoryParameterId;
        public int Idx;
    }

    public class ContentQuery
    {
        public QueryConstraint[] constraintFields;
        public QueryReturn[] returnFields;
        public string maxResults;
        public string lang;
    }

    public enum QueryFieldType
    {
        Ata,
        Ataml,
        Adl
    }

    public enum QueryOperator
    {
        Contains,
        Eq,
        Gt,
        Gte,
        Lt,
        Lte,
        Ne,
        NotContains
    }

    public class QueryField
    {
        public QueryFieldType type;
        public bool typeSpecified;
        public string property;
        public string propertyAlias;
        public string propertyIndex;
    }

    public class QueryConstraint : QueryField
    {
        public string Value_Deprecated;
        public string valueReference;
        public QueryOperator @operator;
        public bool operatorSpecified;
        public string Tag;
        public string[] Values;
        public string tolerance;
    }

    public class QueryReturn : QueryField
    {
        public string referencedAs;
        public string ReturnedAs;
    }

    public class DBFilter
    {
        public bool FilterCategoriesContent;
        public bool FilterEmptyCategories;
        public bool FilterFeatures;
        public bool FilterInvisibleCategories;
        public bool FilterManufacturers;
        public bool FilterParts;
        public bool FilterStandardOrgs;
    }

    public class DerivedFamily
    {
        public Guid Id;
        public Guid SrcLibraryId;
        public Guid SrcFamilyId;
        public Guid SrcRevisionId;
        public bool Active;
    }

    public class Domain
    {
        public long Id;
        public bool IsVisible;
        public string Name;
        public int Version;
    }

    public class Family
    {
        public Guid Moniker;
        public Guid RevisionId;
        public DateTime LastModDate;
    }

    public class FamilyAspect
    {
        public string AspectName;
        public string Index;
        public string Format;
        public byte[] Data;

        public FamilyAspect(Guid id, string aspectName, string index, string format, byte[] data)
        {
            AspectName = aspectName;
            Index = index;
            Format = format;
            Data = data;
        }
    }

    public class LibraryInfo
    {
        public System.Drawing.Image Icon;
        public bool IsReadOnly;
        public string LibraryName;
        public Guid LibraryId;
        public Guid RevisionId;
        public string DefaultLanguage;
        public string DisplayVersion;
        public string DisplayName;
        public StringDictionary Attributes;
    }

    /// <summary>
    /// Names by language.
    /// </summary>
    public class LocalizedNameDictionary : Hashtable
    {
    }

    public class LocalizedName
    {
        public string LanguageId;
        public string Name;
    }
}
