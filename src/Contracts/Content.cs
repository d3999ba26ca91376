/*
 * Declares the contract between a host and a content provider, plus the plain data classes that
 * cross it. Nearly every call takes a Security.SecurityContext first and a library name second, so
 * the provider is addressed one library at a time. GetReadOnly is the only call without a security
 * context, and GetMergedTableOfContents names libraries by numeric id instead of by name. Results
 * come back as the public-field classes below, which hold no logic of their own. Family aspects
 * travel as FamilyAspect headers (name, index, format), and their bytes go separately in byte
 * arrays, either as an out parameter or as an argument.
 */
using System;
using System.Xml;

namespace CCServerProxies.Content
{
    /// <summary>
    /// The content provider as a host sees it.
    /// </summary>
    public interface Interface
    {
        /// <summary>
        /// Domain and language are plain strings here, and each returned Category can nest further
        /// categories through Subcategories.
        /// </summary>
        Category[] GetCategories(Security.SecurityContext secCtxt, string libName, string strDomain, string strLanguage);
        /// <summary>
        /// The parent goes in as a Guid despite its name, while DeleteCategory and GetCategory take
        /// a category as a string, so callers must convert between the two forms.
        /// </summary>
        void AddCategory(Security.SecurityContext secCtxt, string libName, string domainName, Category cat, System.Guid parentCatName);
        void AddCategories(Security.SecurityContext secCtxt, string libName, string domainName, Category[] cats);
        void CompleteUpdate(Security.SecurityContext secCtxt, string libName);
        void DeleteCategory(Security.SecurityContext secCtxt, string libName, string strDomain, string categoryName);
        void DeleteFamily(Security.SecurityContext secCtxt, string libName, Guid moniker);
        CategoryIcon[] FindCategoryIcons(Security.SecurityContext secCtxt, string libName, Guid[] categoryIds);
        Family[] GetAllDirtyFamilies(Security.SecurityContext secCtxt, string libName);
        /// <summary>
        /// The three array forms differ only in what they select: GetAllFamilyAspects takes all
        /// aspects of one family, GetFamilyAspectsByMonikers takes one aspect name across many
        /// monikers, and GetFamilyAspects takes several names of one family.
        /// </summary>
        FamilyAspect[] GetAllFamilyAspects(Security.SecurityContext secCtxt, string libName, System.Guid familyId, out byte[][] aspectBlobs);
        Family GetFamilyByMoniker(Security.SecurityContext secCtxt, string libName, System.Guid moniker);
        /// <summary>
        /// An aspect is selected by both aspectName and index, so one name can hold several indexed
        /// entries; its bytes come back through data.
        /// </summary>
        FamilyAspect GetFamilyAspect(Security.SecurityContext secCtxt, string libName, System.Guid familyId, string aspectName, string index, out byte[] data);
        FamilyAspect[] GetFamilyAspectsByMonikers(Security.SecurityContext secCtxt, string libName, System.Guid[] monikers, string aspectName, out byte[][] aspectBlobs);
        FamilyAspect[] GetFamilyAspects(Security.SecurityContext secCtxt, string libName, System.Guid familyId, string[] aspectNames, out byte[][] datas);
        /// <summary>
        /// Unlike GetTableOfContents2, this takes no library name but an array of numeric library
        /// ids, with the language ahead of them.
        /// </summary>
        TableOfContents GetMergedTableOfContents(Security.SecurityContext secCtxt, string lang, long[] libraryIds);
        /// <summary>
        /// Takes the object as idObject together with type and data namespace strings. The next
        /// method adds strDataAspect and returns index names rather than aspect names.
        /// </summary>
        string[] GetFamilyAspectNamesByMoniker(Security.SecurityContext secCtxt, string libName, System.Guid idObject, string strTypeNamespace, string strTypeName, string strDataNamespace);
        string[] GetFamilyAspectIndexNamesByMoniker(Security.SecurityContext secCtxt, string libName, System.Guid idObject, string strTypeNamespace, string strTypeName, string strDataNamespace, string strDataAspect);
        /// <summary>
        /// Maps a library name to its Guid. Libraries also carry long ids elsewhere in this
        /// contract, as in GetMergedTableOfContents and AddFamily.
        /// </summary>
        System.Guid GetLibraryId(Security.SecurityContext secCtxt, string libraryName);
        System.Guid GetObjectVersion(Security.SecurityContext secCtxt, string libName, System.Guid idObject, string strTypeNamespace, string strTypeName);
        Family[] GetFamiliesByMonikers(Security.SecurityContext secCtxt, string libName, System.Guid[] monikers);
        int NeedsUpdate(Security.SecurityContext secCtxt, string libName);
        /// <summary>
        /// The result is untyped XML from System.Xml rather than one of the classes here, and
        /// recurse is a separate flag beside the ContentQuery.
        /// </summary>
        XmlNode Search(Security.SecurityContext secCtxt, string libName, ContentQuery query, bool recurse);
        /// <summary>
        /// Takes the category by a Guid internalName and carries display names, icon text and
        /// attributes together in one call.
        /// </summary>
        void UpdateCategory(Security.SecurityContext secCtxt, string libName, string strDomain, Guid internalName, Value[] displayNames, string icon, CategoryAttribute[] attributes);
        Family UpdateFamily(Security.SecurityContext secCtxt, string libName, string lang, System.Guid id, System.Guid revisionId, FamilyAspect[] aspects, byte[][] aspectBlobs);
        void AddCategoryParameter(Security.SecurityContext secCtxt, string libName, string strDomain, Guid internalName, CategoryParameter param);
        void AddFamilyAspect(Security.SecurityContext secCtxt, string libName, Guid internalName, Guid revisionId, string aspect, string index, string format, byte[] data);
        /// <summary>
        /// Takes a revision id, as UpdateFamily and AddFamilyAspect do, and returns the Family,
        /// whereas AddFamilyAspect returns nothing.
        /// </summary>
        Family DeleteFamilyAspect(Security.SecurityContext secCtxt, string libName, Guid familyID, Guid revisionID, string aspectID, string index);
        void DeleteCategoryParameter(Security.SecurityContext secCtxt, string libName, string strDomain, Guid internalName, Guid paramInternalName);
        /// <summary>
        /// Each returned CategoryParameterValue names its family, row and category parameter, so
        /// results can be matched back to the input arrays without relying on their order.
        /// </summary>
        CategoryParameterValue[] GetFamilyRowCatParams(Security.SecurityContext secCtx, string libraryName, Guid[] familyMonikers, string[] rowIds, Guid[] paramMonikers, string language);
        /// <summary>
        /// The source library is a long id here but a Guid srcLibraryMoniker in
        /// AddFamilyFromLibrary. Otherwise the two methods take the same arguments.
        /// </summary>
        Family AddFamily(Security.SecurityContext secCtxt, string libName, System.String lang, System.Guid moniker, System.Int64 srcLibraryId, System.Guid srcMoniker, System.Guid srcRevisionId, System.Boolean srcActive, FamilyAspect[] aspects, System.Byte[][] aspectBlobs);
        Family AddFamilyFromLibrary(Security.SecurityContext secCtxt, string libName, System.String lang, System.Guid moniker, System.Guid srcLibraryMoniker, System.Guid srcMoniker, System.Guid srcRevisionId, System.Boolean srcActive, FamilyAspect[] aspects, System.Byte[][] aspectBlobs);
        void DeleteDerivedFamilyLink(Security.SecurityContext secCtxt, string libName, System.Guid moniker);
        /// <summary>
        /// Takes only a numeric library id and a family id, with no aspects or revision, and
        /// returns the new Family.
        /// </summary>
        Family AddDerivedFamily(Security.SecurityContext secCtxt, string libName, long libraryId, Guid familyId);
        DerivedFamilyLink[] GetDerivedFamilyLinksByFamilyMonikers(Security.SecurityContext secCtxt, string libName, System.Guid[] monikerArray);
        /// <summary>
        /// The source library is a long here, while DerivedFamilyLink.SrcLibrary holds a Guid.
        /// </summary>
        DerivedFamilyLink UpdateDerivedFamilyLink(Security.SecurityContext secCtxt, string libName, System.Guid moniker, System.Int64 srcLibraryId, System.Guid srcRevisionId, System.Boolean active);
        bool GetReadOnly(System.String libName);
        Domain[] GetCategoryDomains(Security.SecurityContext secCtxt, string libName);
        /// <summary>
        /// Returns the new domain's id as a long, which is the type of Domain.Id.
        /// </summary>
        long AddCategoryDomain(Security.SecurityContext secCtxt, string libName, string domainName, bool hidden);
        Category GetCategory(Security.SecurityContext secCtxt, string libName, string domainName, string categoryName, string strLanguage, bool getParams, bool getSubcats, bool getAttributes);
        LibraryInfo GetLibraryInfo(Security.SecurityContext secCtxt, string libName);
        /// <summary>
        /// The version call that follows returns a Guid, not a counter, so a change shows only as a
        /// different value.
        /// </summary>
        TableOfContents GetTableOfContents2(Security.SecurityContext secCtxt, string libName, string lang);
        Guid GetTableOfContentsVersion(Security.SecurityContext secCtxt, string libName);
        /// <summary>
        /// Sends and returns a whole LibraryInfo rather than single fields.
        /// </summary>
        LibraryInfo UpdateLibraryInfo(Security.SecurityContext secCtxt, string libName, LibraryInfo libraryInfo);
        /// <summary>
        /// The browsing calls return only Guids. The property-value calls further down take arrays
        /// of such Guids.
        /// </summary>
        Guid[] GetCategoryRoots(Security.SecurityContext secCtxt, string libName, DBFilter filter);
        Guid[] GetCategoriesByParent(Security.SecurityContext secCtxt, string libName, Guid ParentCat, bool recursive, DBFilter filter);
        /// <summary>
        /// Returns one flat string array for two id arrays, and the signature does not show how
        /// values map to id and property pairs.
        /// </summary>
        string[] GetCategoryPropertyValues(Security.SecurityContext secCtxt, string libName, Guid[] catIds, Guid[] propIds, string lang);
        string[] GetFamilyPropertyValues(Security.SecurityContext secCtxt, string libName, Guid[] famIds, Guid[] propIds, string lang);
        Guid[] GetFamiliesByCategory(Security.SecurityContext secCtxt, string libName, Guid parentCat, DBFilter filter);
        /// <summary>
        /// Returns a single Guid; the signature has no separate flag for a category that has no
        /// parent.
        /// </summary>
        Guid GetParentCategory(Security.SecurityContext secCtx, string libName, Guid categoryId);
        Guid[] GetAllFamilies(Security.SecurityContext secCtx, string libName);
        Guid[] GetCategoryParametersByCategory(Security.SecurityContext secCtx, string libName, Guid categoryId, bool allCategoryParameters);
        Guid[] GetCategoryParametersByParameter(Security.SecurityContext secCtx, string libName, Guid parameterId);
        string[] GetCategoryParameterPropertyValues(Security.SecurityContext secCtx, string libName, Guid[] catParamIds, Guid[] props, string lang);
        Guid[] GetCategoriesByFamily(Security.SecurityContext secCtxt, string libName, Guid famId);
        /// <summary>
        /// treeType is a bare int with no enum in this file, and the tree comes back as a single
        /// string.
        /// </summary>
        string GetCategoryTreeByFamily(Security.SecurityContext secCtxt, string libName, Guid familyGuid, int treeType, string lang);
    }

    /// <summary>
    /// A localized string, with lang beside the text in Value1. It is used for the display names of
    /// categories and parameters and for UpdateCategory.
    /// </summary>
    public class Value
    {
        public string lang;
        public string Value1;
    }

    /// <summary>
    /// A name and value pair, used for the attributes of categories, category parameters and
    /// LibraryInfo.
    /// </summary>
    public class CategoryAttribute
    {
        public string Name;
        public string Value;
    }

    public class Category
    {
        public CategoryAttribute[] Attributes;
        public CategoryParameter[] CategoryParameter;
        public Value[] DisplayName;
        public string DisplayName1;
        public string DisplayNameId;
        public string DomainName;
        public string Icon;
        /// <summary>
        /// Id is an int here, while CategoryIcon.Id and Domain.Id are longs and the interface
        /// addresses categories by string or Guid.
        /// </summary>
        public int Id;
        /// <summary>
        /// InternalName is a string here, while CategoryIcon.InternalName and most interface calls
        /// use a Guid.
        /// </summary>
        public string InternalName;
        public bool IsDomain;
        public DateTime LastModDate;
        /// <summary>
        /// A separate flag beside LastModDate. The two fields are independent, so setting only the
        /// date leaves this at its default of false.
        /// </summary>
        public bool LastModDateSpecified;
        public int Revision;
        public Category[] Subcategories;
    }

    /// <summary>
    /// Icon text for one category, keyed by both a long Id and a Guid InternalName;
    /// FindCategoryIcons returns these for an array of Guids.
    /// </summary>
    public class CategoryIcon
    {
        public string Icon;
        public long Id;
        public Guid InternalName;
    }

    public class CategoryParameter
    {
        public CategoryAttribute[] Attributes;
        public string BaseParamName;
        /// <summary>
        /// Nests further parameters of the same type, so parameters form a tree under a category.
        /// </summary>
        public CategoryParameter[] CategoryParameter1;
        public Value[] DisplayName;
        public string DisplayName1;
        public string DisplayNameId;
        public string InternalName;
        public bool isDefOnly;
        public bool isLocalizable;
        public bool isModifier;
        public bool isOptional;
        public bool NoIndex;
        public string UnitType;
    }

    public class CategoryParameterValue
    {
        public Guid familyId;
        public string rowId;
        public string value;
        public string valueType;
        public Guid categoryParameterId;
        public int index;
    }

    public enum FieldType
    {
        Ata,
        Ataml,
        Adl
    }

    /// <summary>
    /// The comparisons a QueryConstraint can name between a property and its value.
    /// </summary>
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

    /// <summary>
    /// Base of both query constraints and query returns: the property to read, with an alias and an
    /// index beside it.
    /// </summary>
    public class Field
    {
        public FieldType type;
        public string property;
        public string propertyAlias;
        public string propertyIndex;
    }

    /// <summary>
    /// Carries both a single value and a values array, plus valueReference and tolerance. The type
    /// itself does not say which of these a provider reads.
    /// </summary>
    public class QueryConstraint : Field
    {
        public string value;
        public string valueReference;
        /// <summary>
        /// operator is a C# keyword, hence the @ prefix on the field.
        /// </summary>
        public QueryOperator @operator;
        public string tag;
        public string[] values;
        public string tolerance;
    }

    public class QueryReturn : Field
    {
        public string referencedAs;
        public string returnAs;
    }

    /// <summary>
    /// Bundles the constraints, the fields to return, maxResults as an int and a language for one
    /// Search call.
    /// </summary>
    public class ContentQuery
    {
        public QueryConstraint[] constraintFields;
        public QueryReturn[] returnFields;
        public int maxResults;
        public string lang;
    }

    /// <summary>
    /// Passed to GetCategoryRoots, GetCategoriesByParent and GetFamiliesByCategory; every flag
    /// defaults to false.
    /// </summary>
    public class DBFilter
    {
        public bool filterCategoriesContent;
        public bool filterEmptyCategories;
        public bool filterFeatures;
        public bool filterInvisibleCategories;
        public bool filterManufacturers;
        public bool filterParts;
        public bool filterStandardOrgs;
    }

    /// <summary>
    /// Ties a family to its source. The source library, moniker and revision are each Guids with
    /// their own Specified flag, and Active has none.
    /// </summary>
    public class DerivedFamilyLink
    {
        public Guid Id;
        public bool Active;
        public Guid SrcLibrary;
        public bool SrcLibrarySpecified;
        public Guid SrcMoniker;
        public bool SrcMonikerSpecified;
        public Guid SrcRevisionId;
        public bool SrcRevisionIdSpecified;
    }

    public class Domain
    {
        public long Id;
        public bool IsVisible;
        public string Name;
        public int Version;
    }

    /// <summary>
    /// Holds only identity, revision and a last-modified date, with no aspects; those come from the
    /// GetFamilyAspect calls.
    /// </summary>
    public class Family
    {
        public Guid FamilyId;
        public Guid RevisionId;
        public DateTime m_lastModDate;
    }

    public class FamilyAspect
    {
        public string AspectName;
        public string Format;
        public string Index;
    }

    /// <summary>
    /// ReadOnly is also exposed by the separate GetReadOnly call, and LibraryId is a Guid, which is
    /// what GetLibraryId returns.
    /// </summary>
    public class LibraryInfo
    {
        public string Icon;
        public bool ReadOnly;
        public string LibraryName;
        public Guid LibraryId;
        public Guid RevisionId;
        public string DefaultLanguage;
        public string DisplayVersion;
        public string DisplayName;
        public CategoryAttribute[] Attributes;
    }

    /// <summary>
    /// Categories nest through TOCCategory.SubCategories, and they point at entries in Families
    /// through TOCFamilyRef by InternalName.
    /// </summary>
    public class TableOfContents
    {
        public TOCCategory[] Categories;
        public TOCFamily[] Families;
        public TOCLibrary[] Libraries;
        public string lang;
    }

    public class TOCCategory
    {
        public string DisplayName;
        public TOCFamilyRef[] Families;
        public bool Hidden;
        public bool HiddenSpecified;
        public Guid InternalName;
        /// <summary>
        /// The Guid of the library the category belongs to, which lets entries from several
        /// libraries in a merged table be told apart.
        /// </summary>
        public Guid Library;
        public string Mnemonic;
        public TOCCategoryParameter[] Parameters;
        public Guid RevisionId;
        public string SpecialAuthoring;
        public TOCCategory[] SubCategories;
        public string VersionTime;
    }

    /// <summary>
    /// Optional, Repeatable, DefinitionOnly, ValueLocalized and UsesDefinition each have a separate
    /// Specified flag, while AppliesToMember and IndexedSearch have none.
    /// </summary>
    public class TOCCategoryParameter
    {
        public bool AppliesToMember;
        public bool DefinitionOnly;
        public bool DefinitionOnlySpecified;
        public string DisplayName;
        public bool IndexedSearch;
        public Guid InternalName;
        public string Mnemonic;
        public bool Optional;
        public bool OptionalSpecified;
        public bool Repeatable;
        public bool RepeatableSpecified;
        public TOCCategoryParameter[] SubParameters;
        public string UnitType;
        public Guid UsesDefinition;
        public bool UsesDefinitionSpecified;
        public bool ValueLocalized;
        public bool ValueLocalizedSpecified;
        public string ValueType;
    }

    /// <summary>
    /// The source fields each have their own Specified flag, and LastModifiedTime is a string,
    /// unlike the DateTime in Family.
    /// </summary>
    public class TOCFamily
    {
        public string Description;
        public string DisplayName;
        public int HealthStatus;
        public bool HealthStatusSpecified;
        public Guid InternalName;
        public string LastModifiedTime;
        public Guid Library;
        public string Manufacturer;
        public Guid RevisionId;
        public string StandardsOrg;
        public Guid FromSource;
        public bool FromSourceSpecified;
        public Guid SourceRevisionId;
        public bool SourceRevisionIdSpecified;
        public Guid SourceMoniker;
        public bool SourceMonikerSpecified;
        public bool SourceActive;
        public bool SourceActiveSpecified;
    }

    public class TOCFamilyRef
    {
        public Guid InternalName;
    }

    public class TOCLibrary
    {
        public string DisplayName;
        public Guid InternalName;
        public Guid RevisionId;
    }
}
