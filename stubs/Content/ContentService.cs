// Stand-in for the content-library engine, which can't be had here: its content service as a plain
// in-memory engine over the store, working on the library that the current principal names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Connectivity.Content.Objects;
using Connectivity.Core.Services;
using TOC = Connectivity.Content.Objects.TOC;

namespace Connectivity.Content.Services
{
    public class ContentService
    {
        /// <summary>
        /// A category where it stands in a domain's tree.
        /// </summary>
        private class Node
        {
            public StoredDomain Domain;
            public Category Category;
            public Category Parent;
            public CategoryList Owner;
        }

        #region Library info
        public LibraryInfo GetLibraryInfo()
        {
            return LibraryStore.Current().Info;
        }

        /// <summary>
        /// Keeps every field of info but the library's own name and id, under a new revision.
        /// </summary>
        public LibraryInfo UpdateLibraryInfo(LibraryInfo info)
        {
            LibraryInfo stored = LibraryStore.Current().Info;
            stored.Icon = info.Icon;
            stored.IsReadOnly = info.IsReadOnly;
            stored.RevisionId = Guid.NewGuid();
            stored.DefaultLanguage = info.DefaultLanguage;
            stored.DisplayVersion = info.DisplayVersion;
            stored.DisplayName = info.DisplayName;
            stored.Attributes = info.Attributes;
            return stored;
        }

        public bool GetLibraryReadOnly()
        {
            return LibraryStore.Current().Info.IsReadOnly;
        }

        public Guid GetLibraryId()
        {
            return LibraryStore.Current().Library.LibraryGuid;
        }
        #endregion

        #region Domains and categories
        public long AddCategoryDomain(string domainName, bool hidden)
        {
            StoredLibrary library = LibraryStore.Current();
            if (library.Domains.Exists(d => d.Domain.Name == domainName))
                throw new ArgumentException("Domain " + domainName + " is already there.");

            StoredDomain domain = new StoredDomain();
            domain.Domain = new Domain();
            domain.Domain.Id = library.Domains.Count + 1;
            domain.Domain.IsVisible = !hidden;
            domain.Domain.Name = domainName;
            domain.Domain.Version = 1;
            library.Domains.Add(domain);
            return domain.Domain.Id;
        }

        public Domain[] GetCategoryDomains()
        {
            return LibraryStore.Current().Domains.Select(d => d.Domain).ToArray();
        }

        public void AddCategory(string domainName, Category cat, Guid parentCatName)
        {
            StoredDomain domain = LibraryStore.Required(FindDomain(domainName), "Domain " + domainName);
            CategoryList owner = domain.Roots;
            if (parentCatName != Guid.Empty)
            {
                Category parent = RequiredCategory(domainName, parentCatName.ToString()).Category;
                if (parent.Subcategories == null)
                    parent.Subcategories = new CategoryList();
                owner = parent.Subcategories;
            }
            cat.DomainName = domainName;
            cat.LastModified = DateTime.UtcNow;
            owner.Add(cat);
        }

        public void AddCategories(string domainName, CategoryList cats)
        {
            foreach (Category cat in cats)
                AddCategory(domainName, cat, Guid.Empty);
        }

        public CategoryList GetCategories(string domainName, string language)
        {
            StoredDomain domain = FindDomain(domainName);
            return domain == null ? null : domain.Roots;
        }

        /// <summary>
        /// A copy of the category that carries its parameters, subcategories and attributes only
        /// where asked.
        /// </summary>
        public Category GetCategory(string domainName, string categoryName, string language, bool getParams, bool getSubcats, bool getAttributes)
        {
            Node node = FindCategory(domainName, categoryName);
            if (node == null)
                return null;

            Category c = node.Category;
            Category copy = new Category();
            copy.Attributes = getAttributes ? c.Attributes : null;
            copy.ParametersArray = getParams ? c.ParametersArray : null;
            copy.Subcategories = getSubcats ? c.Subcategories : null;
            copy.DisplayNames = c.DisplayNames;
            copy.DisplayName = c.DisplayName;
            copy.DisplayNameId = c.DisplayNameId;
            copy.DomainName = c.DomainName;
            copy.Icon = c.Icon;
            copy.Id = c.Id;
            copy.InternalName = c.InternalName;
            copy.IsDomainCategory = c.IsDomainCategory;
            copy.LastModified = c.LastModified;
            copy.Revision = c.Revision;
            return copy;
        }

        /// <summary>
        /// icon is the Base64 text of an .ico; null or empty clears the category's icon.
        /// </summary>
        public void UpdateCategory(string domainName, Guid internalName, LocalizedNameDictionary displayNames, string icon, StringDictionary attributes)
        {
            Category c = RequiredCategory(domainName, internalName.ToString()).Category;
            c.DisplayNames = displayNames;
            c.Attributes = attributes;
            c.Icon = string.IsNullOrEmpty(icon) ? null : new System.Drawing.Icon(new MemoryStream(Convert.FromBase64String(icon)));
            c.LastModified = DateTime.UtcNow;
            c.Revision++;
        }

        public void DeleteCategory(string domainName, string categoryName)
        {
            Node node = RequiredCategory(domainName, categoryName);
            node.Owner.Remove(node.Category);
        }

        public ArrayList FindCategoryIcons(Guid[] categoryIds)
        {
            ArrayList icons = new ArrayList();
            foreach (Guid id in categoryIds)
            {
                Node node = FindCategory(null, id.ToString());
                if (node == null || node.Category.Icon == null)
                    continue;

                CategoryIcon icon = new CategoryIcon();
                icon.Id = node.Category.Id;
                icon.CategoryId = id;
                using (MemoryStream ms = new MemoryStream())
                {
                    node.Category.Icon.Save(ms);
                    icon.Icon = Convert.ToBase64String(ms.ToArray());
                }
                icons.Add(icon);
            }
            return icons;
        }

        public void AddCategoryParameter(string domainName, Guid internalName, CategoryParameter param)
        {
            Category c = RequiredCategory(domainName, internalName.ToString()).Category;
            c.ParametersArray = (c.ParametersArray ?? new CategoryParameter[0]).Concat(new[] { param }).ToArray();
        }

        public void DeleteCategoryParameter(string domainName, Guid internalName, Guid paramInternalName)
        {
            Category c = RequiredCategory(domainName, internalName.ToString()).Category;
            CategoryParameter[] all = c.ParametersArray ?? new CategoryParameter[0];
            CategoryParameter[] kept = all.Where(p => !Same(p.InternalName, paramInternalName.ToString())).ToArray();
            if (kept.Length == all.Length)
                throw new ArgumentException("Category parameter " + paramInternalName + " is not there.");
            c.ParametersArray = kept;
        }
        #endregion

        #region Families and aspects
        public Family AddFamily(string lang, Guid moniker, long srcLibraryId, Guid srcMoniker, Guid srcRevisionId, bool srcActive, FamilyAspect[] aspects)
        {
            Guid srcLibrary = srcMoniker == Guid.Empty ? Guid.Empty : LibraryStore.WithId(srcLibraryId).Library.LibraryGuid;
            return NewFamily(moniker, srcLibrary, srcMoniker, srcRevisionId, srcActive, aspects);
        }

        public Family AddFamilyFromLibrary(string lang, Guid moniker, Guid srcLibraryMoniker, Guid srcMoniker, Guid srcRevisionId, bool srcActive, FamilyAspect[] aspects)
        {
            return NewFamily(moniker, srcLibraryMoniker, srcMoniker, srcRevisionId, srcActive, aspects);
        }

        /// <summary>
        /// Copies a family of another library into this one under a new moniker, linked to its
        /// source.
        /// </summary>
        public Family AddDerivedFamily(long libraryId, Guid familyId)
        {
            StoredLibrary source = LibraryStore.WithId(libraryId);
            StoredFamily family = LibraryStore.Required(source.Families.Find(f => f.Family.Moniker == familyId), "Family " + familyId);
            return NewFamily(Guid.NewGuid(), source.Library.LibraryGuid, familyId, family.Family.RevisionId, true, family.Aspects.ToArray());
        }

        public Family UpdateFamily(string lang, Guid id, Guid revisionId, FamilyAspect[] aspects)
        {
            StoredFamily family = RequiredFamily(id);
            Put(family, aspects);
            family.Family.RevisionId = revisionId;
            return family.Family;
        }

        public void AddFamilyAspect(Guid internalName, Guid revisionId, string aspect, string index, string format, byte[] data)
        {
            UpdateFamily(null, internalName, revisionId, new[] { new FamilyAspect(Guid.Empty, aspect, index, format, data) });
        }

        public Family DeleteFamilyAspect(Guid familyID, Guid revisionID, string aspectID, string index)
        {
            StoredFamily family = RequiredFamily(familyID);
            if (family.Aspects.RemoveAll(a => Same(a.AspectName, aspectID) && a.Index == index) == 0)
                throw new ArgumentException("Aspect " + aspectID + " " + index + " is not there.");
            family.Family.RevisionId = revisionID;
            Touch(family);
            return family.Family;
        }

        public void DeleteFamily(Guid moniker)
        {
            LibraryStore.Current().Families.Remove(RequiredFamily(moniker));
        }

        public Family GetFamilyByMoniker(Guid moniker)
        {
            StoredFamily family = FindFamily(moniker);
            return family == null ? null : family.Family;
        }

        public ArrayList GetFamiliesByMonikers(Guid[] monikers)
        {
            return new ArrayList(monikers.Select(FindFamily).Where(f => f != null).Select(f => f.Family).ToList());
        }

        public Guid[] GetAllFamilyGuids(string libName)
        {
            return LibraryStore.Named(libName).Families.Select(f => f.Family.Moniker).ToArray();
        }

        public ArrayList GetAllDirtyFamilies()
        {
            return new ArrayList(LibraryStore.Current().Families.Where(f => f.Pending).Select(f => f.Family).ToList());
        }

        public int NeedsUpdate()
        {
            return LibraryStore.Current().Families.Count(f => f.Pending);
        }

        public void CompleteUpdate()
        {
            StoredLibrary library = LibraryStore.Current();
            library.Families.ForEach(f => f.Pending = false);
            library.TocVersion = Guid.NewGuid();
        }

        public FamilyAspect GetFamilyAspect(Guid familyId, string aspectName, string index)
        {
            return AspectsOf(familyId).FirstOrDefault(a => Same(a.AspectName, aspectName) && a.Index == index);
        }

        public ArrayList GetAllFamilyAspects(Guid familyId)
        {
            return new ArrayList(AspectsOf(familyId));
        }

        public ArrayList GetFamilyAspectsByAspectNames(Guid familyId, string[] aspectNames)
        {
            return new ArrayList(aspectNames.SelectMany(n => AspectsOf(familyId).Where(a => Same(a.AspectName, n))).ToList());
        }

        public ArrayList GetFamilyAspectsByMonikers(Guid[] monikers, string aspectName)
        {
            return new ArrayList(monikers.SelectMany(m => AspectsOf(m).Where(a => Same(a.AspectName, aspectName))).ToList());
        }

        public string[] GetObjectDataAspects(Guid idObject, string strTypeNamespace, string strTypeName, string strDataNamespace)
        {
            return AspectsOf(idObject).Select(a => a.AspectName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public string[] GetObjectDataIndexes(Guid idObject, string strTypeNamespace, string strTypeName, string strDataNamespace, string strDataAspect)
        {
            return AspectsOf(idObject).Where(a => Same(a.AspectName, strDataAspect)).Select(a => a.Index).ToArray();
        }

        public Guid GetObjectVersion(Guid idObject, string strTypeNamespace, string strTypeName)
        {
            StoredFamily family = FindFamily(idObject);
            return family == null ? Guid.Empty : family.Family.RevisionId;
        }

        public ArrayList GetDerivedFamilyLinksByFamilyMonikers(Guid[] monikers)
        {
            return new ArrayList(monikers.Select(FindFamily).Where(f => f != null && f.Link != null).Select(f => f.Link).ToList());
        }

        public DerivedFamily UpdateDerivedFamilyLink_BumpRevision(Guid moniker, long srcLibraryId, Guid srcRevisionId, bool active)
        {
            StoredFamily family = RequiredFamily(moniker);
            DerivedFamily link = LibraryStore.Required(family.Link, "Link of family " + moniker);
            link.SrcLibraryId = LibraryStore.WithId(srcLibraryId).Library.LibraryGuid;
            link.SrcRevisionId = srcRevisionId;
            link.Active = active;
            family.Family.RevisionId = Guid.NewGuid();
            Touch(family);
            return link;
        }

        public void DeleteDerivedFamilyLink_BumpRevision(Guid moniker)
        {
            StoredFamily family = RequiredFamily(moniker);
            LibraryStore.Required(family.Link, "Link of family " + moniker);
            family.Link = null;
            family.Family.RevisionId = Guid.NewGuid();
            Touch(family);
        }
        #endregion

        #region Table of contents
        public TOC.TableOfContents GetTableOfContents2(string lang)
        {
            return TableOf(LibraryStore.Current(), lang);
        }

        /// <summary>
        /// The tables of the libraries with those ids at the location, their lists joined.
        /// </summary>
        public TOC.TableOfContents GetMergedTableOfContents(string lang, long[] libraryIds)
        {
            TOC.TableOfContents merged = new TOC.TableOfContents();
            merged.Lang = lang;
            merged.Categories = new ArrayList();
            merged.Families = new ArrayList();
            merged.Libraries = new ArrayList();
            foreach (long id in libraryIds)
            {
                StoredLibrary library = LibraryStore.AtLocation().Find(l => l.Library.Id == id);
                if (library == null)
                    continue;
                TOC.TableOfContents toc = TableOf(library, lang);
                merged.Categories.AddRange(toc.Categories);
                merged.Families.AddRange(toc.Families);
                merged.Libraries.AddRange(toc.Libraries);
            }
            return merged;
        }

        public Guid GetTableOfContentsVersion()
        {
            return LibraryStore.Current().TocVersion;
        }
        #endregion

        #region Browsing
        public Guid[] GetCategoryRoots(DBFilter filter)
        {
            return Ids(AllCategories().Where(n => n.Parent == null), filter);
        }

        public Guid[] GetCategoriesByParent(Guid parentCat, bool recursive, DBFilter filter)
        {
            Node parent = FindCategory(null, parentCat.ToString());
            if (parent == null)
                return new Guid[0];
            IEnumerable<Node> below = Walk(parent.Domain, parent.Category.Subcategories, parent.Category);
            return Ids(recursive ? below : below.Where(n => n.Parent == parent.Category), filter);
        }

        public Guid GetParentCategory(Guid categoryId)
        {
            Node node = FindCategory(null, categoryId.ToString());
            return node == null || node.Parent == null ? Guid.Empty : new Guid(node.Parent.InternalName);
        }

        public Guid[] GetFamiliesByCategory(Guid parentCat, DBFilter filter)
        {
            return InCategory(LibraryStore.Current(), parentCat.ToString()).Select(f => f.Family.Moniker).ToArray();
        }

        public Guid[] GetCategoriesByFamily(Guid famId)
        {
            string category = Property(FindFamily(famId), "Category");
            return category == null ? new Guid[0] : new[] { new Guid(category) };
        }

        /// <summary>
        /// The display names from the root down to the family's category, joined by "/".
        /// </summary>
        public string GetCategoryTreeByFamily(Guid familyGuid, int treeType, string lang)
        {
            Node node = FindCategory(null, Property(FindFamily(familyGuid), "Category"));
            if (node == null)
                return null;
            return string.Join("/", Ancestors(node).Reverse().Concat(new[] { node.Category }).Select(c => NameOf(c, lang)));
        }

        public Guid[] GetCategoryParametersByCategory(Guid categoryId, bool allCategoryParameters)
        {
            Node node = FindCategory(null, categoryId.ToString());
            if (node == null)
                return new Guid[0];
            IEnumerable<Category> categories = new[] { node.Category };
            if (allCategoryParameters)
                categories = categories.Concat(Ancestors(node));
            return categories.SelectMany(c => c.ParametersArray ?? new CategoryParameter[0]).Select(p => new Guid(p.InternalName)).ToArray();
        }

        public Guid[] GetCategoryParametersByCategoryParameter(Guid parameterId)
        {
            CategoryParameter param = FindParameter(parameterId);
            if (param == null || param.SubParametersArray == null)
                return new Guid[0];
            return param.SubParametersArray.Select(p => new Guid(p.InternalName)).ToArray();
        }
        #endregion

        #region Property and row values
        public string[] GetCategoryPropertyValues(Guid[] catIds, Guid[] propIds, string lang)
        {
            return Values(catIds, propIds, (id, prop) =>
            {
                Node node = FindCategory(null, id.ToString());
                return node == null || node.Category.Attributes == null ? null : node.Category.Attributes[prop.ToString()];
            });
        }

        public string[] GetFamilyPropertyValues(Guid[] famIds, Guid[] propIds, string lang)
        {
            return Values(famIds, propIds, (id, prop) => Property(FindFamily(id), prop.ToString()));
        }

        public string[] GetCategoryParameterPropertyValues(Guid[] catParamIds, Guid[] props, string lang)
        {
            return Values(catParamIds, props, (id, prop) =>
            {
                CategoryParameter param = FindParameter(id);
                return param == null || param.Attributes == null ? null : param.Attributes[prop.ToString()];
            });
        }

        /// <summary>
        /// A value for each family, row and parameter that has one: the aspect named by the
        /// parameter, with the row as its index.
        /// </summary>
        public ArrayList GetFamilyRowCatParamVals(Guid[] familyMonikers, string[] rowIds, Guid[] paramMonikers, string language)
        {
            ArrayList values = new ArrayList();
            foreach (Guid familyId in familyMonikers)
                for (int row = 0; row < rowIds.Length; row++)
                    foreach (Guid paramId in paramMonikers)
                    {
                        FamilyAspect aspect = GetFamilyAspect(familyId, paramId.ToString(), rowIds[row]);
                        if (aspect == null)
                            continue;
                        CategoryParameterValue value = new CategoryParameterValue();
                        value.FamilyId = familyId;
                        value.RowId = rowIds[row];
                        value.Val = Text(aspect);
                        value.ValType = aspect.Format;
                        value.CategoryParameterId = paramId;
                        value.Idx = row;
                        values.Add(value);
                    }
            return values;
        }
        #endregion

        #region Search
        /// <summary>
        /// The families whose properties meet every constraint, as a results element that holds a
        /// family element for each, with a property element for each return field.
        /// </summary>
        public XmlElement Search(ContentQuery query, bool recurse)
        {
            StoredLibrary library = LibraryStore.Current();
            XmlDocument doc = new XmlDocument();
            XmlElement results = doc.CreateElement("results");
            doc.AppendChild(results);
            int max;
            bool limited = int.TryParse(query.maxResults, out max) && max > 0;
            foreach (StoredFamily family in library.Families)
            {
                if (limited && results.ChildNodes.Count == max)
                    break;
                if (!query.constraintFields.All(c => Meets(family, c, recurse)))
                    continue;

                XmlElement found = doc.CreateElement("family");
                found.SetAttribute("id", family.Family.Moniker.ToString());
                foreach (QueryReturn field in query.returnFields)
                {
                    XmlElement property = doc.CreateElement("property");
                    property.SetAttribute("name", string.IsNullOrEmpty(field.propertyAlias) ? field.property : field.propertyAlias);
                    property.InnerText = Property(family, field.property) ?? "";
                    found.AppendChild(property);
                }
                results.AppendChild(found);
            }
            return results;
        }

        /// <summary>
        /// With recurse, a constraint on Category is also met by the categories above the
        /// family's, so that a family in a subcategory is found.
        /// </summary>
        private bool Meets(StoredFamily family, QueryConstraint constraint, bool recurse)
        {
            string value = Property(family, constraint.property);
            IEnumerable<string> candidates = new[] { value };
            Node node = recurse && Same(constraint.property, "Category") ? FindCategory(null, value) : null;
            if (node != null)
                candidates = candidates.Concat(Ancestors(node).Select(c => c.InternalName));
            return candidates.Any(v => Compare(v, constraint));
        }

        private static bool Compare(string value, QueryConstraint constraint)
        {
            if (value == null)
                return false;
            string wanted = constraint.Value_Deprecated ?? "";
            double left, right;
            int order = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out left)
                && double.TryParse(wanted, NumberStyles.Float, CultureInfo.InvariantCulture, out right)
                ? left.CompareTo(right)
                : string.Compare(value, wanted, StringComparison.OrdinalIgnoreCase);
            switch (constraint.operatorSpecified ? constraint.@operator : QueryOperator.Eq)
            {
                case QueryOperator.Contains:
                    return value.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;
                case QueryOperator.NotContains:
                    return value.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) < 0;
                case QueryOperator.Ne:
                    return !Same(value, wanted);
                case QueryOperator.Gt:
                    return order > 0;
                case QueryOperator.Gte:
                    return order >= 0;
                case QueryOperator.Lt:
                    return order < 0;
                case QueryOperator.Lte:
                    return order <= 0;
                default:
                    return Same(value, wanted);
            }
        }
        #endregion

        #region Store helpers
        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static StoredDomain FindDomain(string domainName)
        {
            return LibraryStore.Current().Domains.Find(d => d.Domain.Name == domainName);
        }

        private static IEnumerable<Node> Walk(StoredDomain domain, CategoryList list, Category parent)
        {
            if (list == null)
                yield break;
            foreach (Category c in list)
            {
                yield return new Node { Domain = domain, Category = c, Parent = parent, Owner = list };
                foreach (Node below in Walk(domain, c.Subcategories, c))
                    yield return below;
            }
        }

        private static IEnumerable<Node> AllCategories()
        {
            return LibraryStore.Current().Domains.SelectMany(d => Walk(d, d.Roots, null));
        }

        /// <summary>
        /// The category of that internal name, in the named domain or, for a null domain, in any.
        /// </summary>
        private static Node FindCategory(string domainName, string internalName)
        {
            return AllCategories().FirstOrDefault(n => (domainName == null || n.Domain.Domain.Name == domainName) && Same(n.Category.InternalName, internalName));
        }

        private static Node RequiredCategory(string domainName, string internalName)
        {
            return LibraryStore.Required(FindCategory(domainName, internalName), "Category " + internalName);
        }

        /// <summary>
        /// The categories above a category, its parent first.
        /// </summary>
        private static IEnumerable<Category> Ancestors(Node node)
        {
            while (node.Parent != null)
            {
                node = FindCategory(null, node.Parent.InternalName);
                yield return node.Category;
            }
        }

        private static CategoryParameter FindParameter(Guid id)
        {
            IEnumerable<CategoryParameter> all = AllCategories().SelectMany(n => n.Category.ParametersArray ?? new CategoryParameter[0]);
            for (List<CategoryParameter> level = all.ToList(); level.Count > 0; level = level.SelectMany(p => p.SubParametersArray ?? new CategoryParameter[0]).ToList())
            {
                CategoryParameter found = level.Find(p => Same(p.InternalName, id.ToString()));
                if (found != null)
                    return found;
            }
            return null;
        }

        private static string NameOf(Category c, string lang)
        {
            string name = c.DisplayNames == null || lang == null ? null : c.DisplayNames[lang] as string;
            return name ?? c.DisplayName;
        }

        /// <summary>
        /// The ids of the categories, without those that hold no family, in them or below, when
        /// the filter asks for that.
        /// </summary>
        private static Guid[] Ids(IEnumerable<Node> nodes, DBFilter filter)
        {
            StoredLibrary library = LibraryStore.Current();
            return nodes.Where(n => !filter.FilterEmptyCategories
                    || new[] { n }.Concat(Walk(n.Domain, n.Category.Subcategories, n.Category)).Any(m => InCategory(library, m.Category.InternalName).Any()))
                .Select(n => new Guid(n.Category.InternalName)).ToArray();
        }

        private static IEnumerable<StoredFamily> InCategory(StoredLibrary library, string internalName)
        {
            return library.Families.Where(f => Same(Property(f, "Category"), internalName));
        }

        private static StoredFamily FindFamily(Guid moniker)
        {
            return LibraryStore.Current().Families.Find(f => f.Family.Moniker == moniker);
        }

        private static StoredFamily RequiredFamily(Guid moniker)
        {
            return LibraryStore.Required(FindFamily(moniker), "Family " + moniker);
        }

        private static List<FamilyAspect> AspectsOf(Guid moniker)
        {
            StoredFamily family = FindFamily(moniker);
            return family == null ? new List<FamilyAspect>() : family.Aspects;
        }

        /// <summary>
        /// A family's property is the text of its first aspect of that name.
        /// </summary>
        private static string Property(StoredFamily family, string name)
        {
            return family == null ? null : Text(family.Aspects.Find(a => Same(a.AspectName, name)));
        }

        private static string Text(FamilyAspect aspect)
        {
            return aspect == null || aspect.Data == null ? null : Encoding.UTF8.GetString(aspect.Data);
        }

        private static string[] Values(Guid[] ids, Guid[] props, Func<Guid, Guid, string> value)
        {
            return ids.SelectMany(id => props.Select(prop => value(id, prop))).ToArray();
        }

        private static void Touch(StoredFamily family)
        {
            family.Family.LastModDate = DateTime.UtcNow;
            family.Pending = true;
        }

        /// <summary>
        /// Each aspect replaces the family's aspect of the same name and index, or is added.
        /// </summary>
        private static void Put(StoredFamily family, IEnumerable<FamilyAspect> aspects)
        {
            foreach (FamilyAspect aspect in aspects ?? new FamilyAspect[0])
            {
                int at = family.Aspects.FindIndex(a => Same(a.AspectName, aspect.AspectName) && a.Index == aspect.Index);
                if (at >= 0)
                    family.Aspects[at] = aspect;
                else
                    family.Aspects.Add(aspect);
            }
            Touch(family);
        }

        private static Family NewFamily(Guid moniker, Guid srcLibrary, Guid srcMoniker, Guid srcRevisionId, bool srcActive, FamilyAspect[] aspects)
        {
            if (FindFamily(moniker) != null)
                throw new ArgumentException("Family " + moniker + " is already there.");

            StoredFamily family = new StoredFamily();
            family.Family = new Family();
            family.Family.Moniker = moniker;
            family.Family.RevisionId = Guid.NewGuid();
            if (srcMoniker != Guid.Empty)
            {
                family.Link = new DerivedFamily();
                family.Link.Id = moniker;
                family.Link.SrcLibraryId = srcLibrary;
                family.Link.SrcFamilyId = srcMoniker;
                family.Link.SrcRevisionId = srcRevisionId;
                family.Link.Active = srcActive;
            }
            Put(family, aspects);
            LibraryStore.Current().Families.Add(family);
            return family.Family;
        }

        private static TOC.TableOfContents TableOf(StoredLibrary library, string lang)
        {
            TOC.TableOfContents toc = new TOC.TableOfContents();
            toc.Lang = lang;
            TOC.Library entry = new TOC.Library();
            entry.DisplayName = library.Info.DisplayName;
            entry.LibraryId = library.Library.LibraryGuid;
            entry.RevisionId = library.Info.RevisionId;
            toc.Libraries = new ArrayList { entry };
            toc.Categories = new ArrayList();
            foreach (StoredDomain domain in library.Domains)
                toc.Categories.AddRange(TocCategories(library, domain.Roots, !domain.Domain.IsVisible, lang));
            toc.Families = new ArrayList();
            foreach (StoredFamily family in library.Families)
            {
                TOC.Family f = new TOC.Family();
                f.FamilyId = family.Family.Moniker;
                f.LibraryId = library.Library.LibraryGuid;
                f.RevisionId = family.Family.RevisionId;
                f.LastModified = family.Family.LastModDate;
                f.DisplayName = Property(family, "DisplayName");
                f.Description = Property(family, "Description");
                f.Manufacturer = Property(family, "Manufacturer");
                f.StandardsOrg = Property(family, "StandardsOrg");
                if (family.Link != null)
                {
                    f.SourceLibId = family.Link.SrcLibraryId;
                    f.SourceRevId = family.Link.SrcRevisionId;
                    f.SourceFamilyId = family.Link.SrcFamilyId;
                    f.SourceActive = family.Link.Active;
                }
                toc.Families.Add(f);
            }
            return toc;
        }

        private static ArrayList TocCategories(StoredLibrary library, CategoryList list, bool hidden, string lang)
        {
            ArrayList categories = new ArrayList();
            foreach (Category c in list ?? new CategoryList())
            {
                TOC.Category category = new TOC.Category();
                category.DisplayName = NameOf(c, lang);
                category.CategoryId = new Guid(c.InternalName);
                category.LibraryId = library.Library.LibraryGuid;
                category.LastModified = c.LastModified;
                if (hidden)
                    category.Hidden = true;
                category.Families = new ArrayList(InCategory(library, c.InternalName).Select(f => new TOC.FamilyRef { FamilyId = f.Family.Moniker }).ToList());
                category.Parameters = TocParameters(c.ParametersArray);
                category.SubCategories = TocCategories(library, c.Subcategories, hidden, lang);
                categories.Add(category);
            }
            return categories;
        }

        private static ArrayList TocParameters(CategoryParameter[] parameters)
        {
            ArrayList result = new ArrayList();
            foreach (CategoryParameter p in parameters ?? new CategoryParameter[0])
            {
                TOC.CategoryParameter param = new TOC.CategoryParameter();
                Guid baseId;
                param.CatParamId = new Guid(p.InternalName);
                param.DisplayName = p.DisplayName;
                param.DefOnly = p.IsDefinitionOnly;
                param.Optional = p.IsOptional;
                param.Localized = p.IsLocalizable;
                param.Indexed = !p.NoIndex;
                param.UnitType = p.Type;
                param.BaseParamId = Guid.TryParse(p.BaseParamName, out baseId) ? baseId : Guid.Empty;
                param.SubParameters = TocParameters(p.SubParametersArray);
                result.Add(param);
            }
            return result;
        }
        #endregion
    }
}
