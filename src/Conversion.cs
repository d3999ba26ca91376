/*
 * Maps objects between two sides: types under Connectivity (its Core and Content objects) and the
 * proxy types of CCServerProxies. ServerToClient methods turn the former into the latter, and
 * ClientToServer methods go back. Single-object converters copy fields across. Collection
 * converters walk an array, ArrayList, StringDictionary or dictionary and call the matching single
 * converter for each element, so nested trees such as categories with subcategories and parameters
 * with subparameters convert by recursion. Absent values follow a convention: Guid.Empty and
 * DateTime.MinValue on one side become null strings or false Specified flags on the other, and
 * images cross as base64 strings. The methods keep no state of their own; the one shared value
 * they read is KnowledgeLibraryProvider.DCPartition.
 */
using System;

using CCServerProxies.Content;

namespace CCServerProxies.Desktop
{
    /// <summary>
    /// Holds only static methods, so it is used without an instance. Overloads are picked by
    /// parameter type. The converters over ArrayList carry a suffix in their names because a plain
    /// ServerToClient call with any ArrayList argument resolves to the CategoryParameterValue
    /// overload.
    /// </summary>
    class Conversion
    {
        /// <summary>
        /// Copies a server library record into a new proxy object: DatabaseName becomes Name and
        /// CreateUser becomes CreateUserId. A null input gives null.
        /// </summary>
        public static CCServerProxies.KnowledgeLibrary.KnowledgeLibrary ServerToClient(Connectivity.Core.Objects.KnowledgeLibrary lib)
        {
            if (lib == null)
                return null;

            CCServerProxies.KnowledgeLibrary.KnowledgeLibrary cLib = new CCServerProxies.KnowledgeLibrary.KnowledgeLibrary();
            cLib.Id = lib.Id;
            cLib.Name = lib.DatabaseName;
            cLib.LibraryGuid = lib.LibraryGuid;
            cLib.CreateDate = lib.CreateDate;
            cLib.CreateUserId = lib.CreateUser;
            // PartitionId does not come from lib. It is read from the static
            // KnowledgeLibraryProvider.DCPartition, so every library converted here gets that same
            // partition id, and a null DCPartition throws NullReferenceException.
            cLib.PartitionId = KnowledgeLibraryProvider.DCPartition.Id;
            cLib.FullPath = lib.FullPath;
            cLib.DbSize = lib.DbSize;
            cLib.DbVersion = lib.DbVersion;

            return cLib;
        }

        /// <summary>
        /// Converts one partition, keeping DispName and Id and turning the association list into a
        /// string array. A null input gives null.
        /// </summary>
        public static CCServerProxies.KnowledgeLibrary.LibraryPartition ServerToClient(Connectivity.Core.Objects.LibraryPartition libPart)
        {
            if (libPart == null)
                return null;

            CCServerProxies.KnowledgeLibrary.LibraryPartition cLibPart = new CCServerProxies.KnowledgeLibrary.LibraryPartition();
            cLibPart.DispName = libPart.DispName;
            cLibPart.Id = libPart.Id;
            // Only a non-empty list is copied, so a null or empty UpdateAssociations gives a null
            // array rather than an empty one. ToArray(typeof(String)) throws InvalidCastException
            // if any element is not a string.
            if (libPart.UpdateAssociations != null && libPart.UpdateAssociations.Count > 0)
                cLibPart.UpdateAssocArray = (String[])libPart.UpdateAssociations.ToArray(typeof(String));
            else
                cLibPart.UpdateAssocArray = null;

            return cLibPart;
        }

        /// <summary>
        /// Returns null, not an empty array, for a null or empty list, so callers see null when
        /// there are no libraries.
        /// </summary>
        public static CCServerProxies.KnowledgeLibrary.KnowledgeLibrary[] ServerToClient_KnowledgeLibrary(System.Collections.ArrayList libs)
        {
            if (libs == null || libs.Count == 0)
                return null;

            CCServerProxies.KnowledgeLibrary.KnowledgeLibrary[] cLibs = new CCServerProxies.KnowledgeLibrary.KnowledgeLibrary[libs.Count];

            int i = 0;
            // The typed foreach casts each ArrayList element. An element of another type throws
            // InvalidCastException, while a null element yields a null slot through
            // ServerToClient.
            foreach (Connectivity.Core.Objects.KnowledgeLibrary lib in libs)
                cLibs[i++] = ServerToClient(lib);
            return cLibs;
        }

        /// <summary>
        /// Same null-for-empty rule as the library list; elements are cast to the server
        /// LibraryPartition and converted one by one in list order.
        /// </summary>
        public static CCServerProxies.KnowledgeLibrary.LibraryPartition[] ServerToClient_LibraryPartition(System.Collections.ArrayList libParts)
        {
            if (libParts == null || libParts.Count == 0)
                return null;

            CCServerProxies.KnowledgeLibrary.LibraryPartition[] cLibParts = new CCServerProxies.KnowledgeLibrary.LibraryPartition[libParts.Count];

            int i = 0;
            foreach (Connectivity.Core.Objects.LibraryPartition libPart in libParts)
                cLibParts[i++] = ServerToClient(libPart);
            return cLibParts;
        }

        /// <summary>
        /// Any plain ServerToClient call with an ArrayList argument lands here and casts the
        /// elements to CategoryParameterValue; lists of other types go through the suffixed
        /// converters instead. Null or empty input gives null.
        /// </summary>
        public static CategoryParameterValue[] ServerToClient(System.Collections.ArrayList categoryParameterValues)
        {
            if (categoryParameterValues == null || categoryParameterValues.Count == 0)
                return null;

            CategoryParameterValue[] results = new CategoryParameterValue[categoryParameterValues.Count];

            int i = 0;
            // Fields are copied inline, with no separate single-item converter; Val, ValType and
            // Idx map to value, valueType and index.
            foreach (Connectivity.Content.Objects.CategoryParameterValue ataParamVal in categoryParameterValues)
            {
                CategoryParameterValue paramVal = new CategoryParameterValue();
                paramVal.familyId = ataParamVal.FamilyId;
                paramVal.rowId = ataParamVal.RowId;
                paramVal.value = ataParamVal.Val;
                paramVal.valueType = ataParamVal.ValType;
                paramVal.categoryParameterId = ataParamVal.CategoryParameterId;
                paramVal.index = ataParamVal.Idx;
                results[i++] = paramVal;
            }
            return results;
        }

        /// <summary>
        /// Converts library metadata to the proxy form: the icon is encoded as a base64 JPEG string
        /// and the attribute dictionary becomes a CategoryAttribute array.
        /// </summary>
        public static LibraryInfo ServerToClient(Connectivity.Content.Objects.LibraryInfo li)
        {
            if (li == null)
                return null;

            LibraryInfo cli = new LibraryInfo();
            // A null Icon becomes String.Empty, which GetBitmapFromString turns back into null, so
            // a missing icon survives the round trip.
            cli.Icon = GetBitmapAsString(li.Icon);
            cli.ReadOnly = li.IsReadOnly;
            cli.LibraryName = li.LibraryName;
            cli.LibraryId = li.LibraryId;
            cli.RevisionId = li.RevisionId;
            cli.DefaultLanguage = li.DefaultLanguage;
            cli.DisplayVersion = li.DisplayVersion;
            cli.DisplayName = li.DisplayName;
            // An empty or null attribute dictionary gives null here, while ClientToServer turns
            // null back into an empty StringDictionary.
            cli.Attributes = ServerToClient(li.Attributes);

            return cli;
        }

        /// <summary>
        /// StringDictionary stores its keys in lower case, so every returned attribute Name is
        /// lower case whatever case it was added in. For example, a key added as Color comes back
        /// as color. Null or empty input gives null.
        /// </summary>
        public static CategoryAttribute[] ServerToClient(System.Collections.Specialized.StringDictionary atrs)
        {
            if (atrs == null || atrs.Count == 0)
                return null;

            // Keys.Count equals the entry count, so the array has one slot per entry.
            CategoryAttribute[] cca = new CategoryAttribute[atrs.Keys.Count];

            int i = 0;
            Connectivity.Content.Objects.Category.CategoryAttribute svcAtr;
            foreach (System.Collections.DictionaryEntry de in atrs)
            {
                // Each entry is wrapped in a server CategoryAttribute first, so the
                // single-attribute converter below does the field copy.
                svcAtr = new Connectivity.Content.Objects.Category.CategoryAttribute((string)de.Key, (string)de.Value);
                cca[i++] = ServerToClient(svcAtr);
            }

            return cca;
        }

        /// <summary>
        /// Copies Name and Value into a new proxy attribute; null gives null.
        /// </summary>
        public static CategoryAttribute ServerToClient(Connectivity.Content.Objects.Category.CategoryAttribute atr)
        {
            if (atr == null)
                return null;

            CategoryAttribute att = new CategoryAttribute();
            att.Name = atr.Name;
            att.Value = atr.Value;

            return att;
        }

        /// <summary>
        /// Each Specified flag is true only when its Guid is not Guid.Empty, and the Guids are
        /// copied either way. For example, a link with an empty SrcRevisionId but set library and
        /// family ids gets SrcRevisionIdSpecified false while the other two flags are true.
        /// </summary>
        public static DerivedFamilyLink ServerToClient(Connectivity.Content.Objects.DerivedFamily link)
        {
            if (link == null)
                return null;

            DerivedFamilyLink deriveLink = new DerivedFamilyLink();
            deriveLink.Active = link.Active;
            deriveLink.SrcLibrarySpecified = (link.SrcLibraryId != Guid.Empty);
            deriveLink.SrcMonikerSpecified = (link.SrcFamilyId != Guid.Empty);
            deriveLink.SrcRevisionIdSpecified = (link.SrcRevisionId != Guid.Empty);
            deriveLink.Id = link.Id;
            deriveLink.SrcLibrary = link.SrcLibraryId;
            deriveLink.SrcMoniker = link.SrcFamilyId;
            deriveLink.SrcRevisionId = link.SrcRevisionId;

            return deriveLink;
        }

        /// <summary>
        /// Always returns a dictionary, empty for null input. StringDictionary.Add throws
        /// ArgumentException on a duplicate key, and keys compare without case, so attributes named
        /// Size and size in one array make this throw.
        /// </summary>
        public static System.Collections.Specialized.StringDictionary ClientToServer(CategoryAttribute[] atrs)
        {
            System.Collections.Specialized.StringDictionary svcAtr = new System.Collections.Specialized.StringDictionary();

            if (atrs != null)
            {
                for (int i = 0; i < atrs.Length; i++)
                    svcAtr.Add(atrs[i].Name, atrs[i].Value);
            }

            return svcAtr;
        }

        /// <summary>
        /// Reverse of the LibraryInfo ServerToClient: the base64 icon becomes a Bitmap and the
        /// attributes become a StringDictionary.
        /// </summary>
        public static Connectivity.Content.Objects.LibraryInfo ClientToServer(LibraryInfo li)
        {
            if (li == null)
                return null;

            Connectivity.Content.Objects.LibraryInfo svcli = new Connectivity.Content.Objects.LibraryInfo();
            // An empty or null Icon string gives a null Bitmap; text that is not valid base64
            // throws FormatException from Convert.FromBase64String.
            svcli.Icon = GetBitmapFromString(li.Icon);
            svcli.IsReadOnly = li.ReadOnly;
            svcli.LibraryName = li.LibraryName;
            svcli.LibraryId = li.LibraryId;
            svcli.RevisionId = li.RevisionId;
            svcli.DefaultLanguage = li.DefaultLanguage;
            svcli.DisplayVersion = li.DisplayVersion;
            svcli.DisplayName = li.DisplayName;
            svcli.Attributes = ClientToServer(li.Attributes);

            return svcli;
        }

        /// <summary>
        /// Null or empty input gives null; null elements stay null through the single converter.
        /// </summary>
        public static Domain[] ServerToClient(Connectivity.Content.Objects.Domain[] objs)
        {
            if (objs == null || objs.Length == 0)
                return null;

            int n = objs.Length;
            Domain[] result = new Domain[n];
            for (int i = 0; i < n; i++)
                result[i] = ServerToClient(objs[i]);

            return result;
        }

        /// <summary>
        /// Copies Id, IsVisible, Name and Version into a new proxy domain; null gives null.
        /// </summary>
        public static Domain ServerToClient(Connectivity.Content.Objects.Domain obj)
        {
            if (obj == null)
                return null;

            Domain result = new Domain();
            result.Id = obj.Id;
            result.IsVisible = obj.IsVisible;
            result.Name = obj.Name;
            result.Version = obj.Version;

            return result;
        }

        /// <summary>
        /// The server CategoryId is copied into InternalName, and the icon value is assigned as is,
        /// without encoding.
        /// </summary>
        public static CCServerProxies.Content.CategoryIcon ServerToClient(Connectivity.Content.Objects.CategoryIcon obj)
        {
            if (obj == null)
                return null;

            CCServerProxies.Content.CategoryIcon result = new CategoryIcon();
            result.Icon = obj.Icon;
            result.Id = obj.Id;
            result.InternalName = obj.CategoryId;

            return result;
        }

        /// <summary>
        /// Always returns a CategoryList, empty for null input, so a null Subcategories array on
        /// the client becomes an empty list on the server. Null elements are added as null entries.
        /// </summary>
        public static Connectivity.Content.Objects.CategoryList ClientToServer(Category[] objs)
        {
            Connectivity.Content.Objects.CategoryList result = new Connectivity.Content.Objects.CategoryList();
            if (objs != null)
                for (int i = 0; i < objs.Length; i++)
                    result.Add(ClientToServer(objs[i]));

            return result;
        }

        /// <summary>
        /// Converts one category and, through Subcategories, its whole subtree, recursing with the
        /// array overload above.
        /// </summary>
        public static Connectivity.Content.Objects.Category ClientToServer(CCServerProxies.Content.Category obj)
        {
            if (obj == null)
                return null;

            Connectivity.Content.Objects.Category result = new Connectivity.Content.Objects.Category();
            result.Attributes = ClientToServer(obj.Attributes);
            // CategoryParameter arrays keep their shape here: null stays null and empty stays
            // empty.
            result.ParametersArray = ClientToServer(obj.CategoryParameter);
            result.DisplayNames = ClientToServer(obj.DisplayName);
            result.DisplayName = obj.DisplayName1;
            // An empty or null DisplayNameId maps to Guid.Empty. Any other string must parse as a
            // Guid, or the Guid constructor throws FormatException.
            result.DisplayNameId = string.IsNullOrEmpty(obj.DisplayNameId) ? Guid.Empty : new Guid(obj.DisplayNameId);
            result.DomainName = obj.DomainName;
            // GetIconFromString returns null for a null or empty string, so a category without an
            // icon stays without one.
            result.Icon = GetIconFromString(obj.Icon);
            // Id is narrowed to short, so the client value must fit that range.
            result.Id = (short)obj.Id;
            result.InternalName = obj.InternalName;
            result.IsDomainCategory = obj.IsDomain;
            // LastModDate counts only when LastModDateSpecified is set. Otherwise
            // DateTime.MinValue marks the date as absent, which the reverse converter turns back
            // into a false flag.
            if (obj.LastModDateSpecified)
                result.LastModified = obj.LastModDate;
            else
                result.LastModified = DateTime.MinValue;
            result.Revision = obj.Revision;
            result.Subcategories = ClientToServer(obj.Subcategories);
            return result;
        }

        /// <summary>
        /// Converts a query, and maxResults crosses as its string form, so 50 becomes "50". obj and
        /// both of its field arrays are dereferenced without a null check, so they must be present.
        /// </summary>
        public static Connectivity.Content.Objects.ContentQuery ClientToServer(ContentQuery obj)
        {
            Connectivity.Content.Objects.ContentQuery result = new Connectivity.Content.Objects.ContentQuery();
            result.constraintFields = ClientToServer(obj.constraintFields);
            result.returnFields = ClientToServer(obj.returnFields);
            result.maxResults = obj.maxResults.ToString();
            result.lang = obj.lang;

            return result;
        }

        /// <summary>
        /// The result has the same length as the input; each constraint goes through the
        /// single-constraint converter.
        /// </summary>
        public static Connectivity.Content.Objects.QueryConstraint[] ClientToServer(QueryConstraint[] objs)
        {
            Connectivity.Content.Objects.QueryConstraint[] results = new Connectivity.Content.Objects.QueryConstraint[objs.Length];
            for (int i = 0; i < objs.Length; i++)
                results[i] = ClientToServer(objs[i]);
            return results;
        }

        /// <summary>
        /// Same pattern as the constraint array: one converted return field per input slot, in
        /// order.
        /// </summary>
        public static Connectivity.Content.Objects.QueryReturn[] ClientToServer(QueryReturn[] objs)
        {
            Connectivity.Content.Objects.QueryReturn[] results = new Connectivity.Content.Objects.QueryReturn[objs.Length];
            for (int i = 0; i < objs.Length; i++)
                results[i] = ClientToServer(objs[i]);
            return results;
        }

        /// <summary>
        /// ToSvcObjectHelper fills the shared field members before the return-specific ones are
        /// set; returnAs maps to ReturnedAs.
        /// </summary>
        public static Connectivity.Content.Objects.QueryReturn ClientToServer(QueryReturn obj)
        {
            Connectivity.Content.Objects.QueryReturn result = new Connectivity.Content.Objects.QueryReturn();
            ToSvcObjectHelper(result, obj);
            result.referencedAs = obj.referencedAs;
            result.ReturnedAs = obj.returnAs;
            return result;
        }

        /// <summary>
        /// The single client value goes to Value_Deprecated and the multi-value array to Values.
        /// </summary>
        public static Connectivity.Content.Objects.QueryConstraint ClientToServer(QueryConstraint obj)
        {
            Connectivity.Content.Objects.QueryConstraint result = new Connectivity.Content.Objects.QueryConstraint();
            ToSvcObjectHelper(result, obj);
            result.Value_Deprecated = obj.value;
            result.valueReference = obj.valueReference;
            // Each known operator maps to the member of the same name and sets operatorSpecified.
            // Any other value leaves @operator at its default and marks it unspecified.
            switch (obj.@operator)
            {
                case QueryOperator.Contains:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Contains;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.Eq:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Eq;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.Gt:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Gt;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.Gte:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Gte;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.Lt:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Lt;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.Lte:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Lte;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.Ne:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.Ne;
                    result.operatorSpecified = true;
                    break;
                case QueryOperator.NotContains:
                    result.@operator = Connectivity.Content.Objects.QueryOperator.NotContains;
                    result.operatorSpecified = true;
                    break;
                default:
                    result.operatorSpecified = false;
                    break;

            }
            result.Tag = obj.tag;
            result.Values = obj.values;
            result.tolerance = obj.tolerance;

            return result;
        }

        /// <summary>
        /// Copies the members that constraint and return fields share: the field type through the
        /// switch, then property, alias and index. A FieldType not listed leaves svcObj.type and
        /// typeSpecified as they were.
        /// </summary>
        protected static void ToSvcObjectHelper(Connectivity.Content.Objects.QueryField svcObj, Field obj)
        {
            switch (obj.type)
            {
                case FieldType.Ata:
                    svcObj.type = Connectivity.Content.Objects.QueryFieldType.Ata;
                    svcObj.typeSpecified = true;
                    break;
                case FieldType.Ataml:
                    svcObj.type = Connectivity.Content.Objects.QueryFieldType.Ataml;
                    svcObj.typeSpecified = true;
                    break;
                case FieldType.Adl:
                    svcObj.type = Connectivity.Content.Objects.QueryFieldType.Adl;
                    svcObj.typeSpecified = false;
                    break;
            }
            svcObj.property = obj.property;
            svcObj.propertyAlias = obj.propertyAlias;
            svcObj.propertyIndex = obj.propertyIndex;
        }

        /// <summary>
        /// Null gives null and an empty array gives an empty array, unlike the ServerToClient
        /// direction, which turns empty into null.
        /// </summary>
        public static Connectivity.Content.Objects.CategoryParameter[] ClientToServer(CategoryParameter[] objs)
        {
            if (objs == null)
                return null;

            int n = objs.Length;
            Connectivity.Content.Objects.CategoryParameter[] result = new Connectivity.Content.Objects.CategoryParameter[n];
            for (int i = 0; i < n; i++)
                result[i] = ClientToServer(objs[i]);

            return result;
        }

        /// <summary>
        /// Null gives null rather than an empty dictionary. Each Value adds its lang as the key and
        /// Value1 as the localized text.
        /// </summary>
        public static Connectivity.Content.Objects.LocalizedNameDictionary ClientToServer(Value[] objs)
        {
            Connectivity.Content.Objects.LocalizedNameDictionary results = null;
            if (objs != null)
            {
                results = new Connectivity.Content.Objects.LocalizedNameDictionary();
                for (int i = 0; i < objs.Length; i++)
                    results.Add(objs[i].lang, objs[i].Value1);
            }

            return results;
        }

        /// <summary>
        /// Single-item form that produces one LocalizedName, while the array overload above builds
        /// a dictionary instead.
        /// </summary>
        public static Connectivity.Content.Objects.LocalizedName ClientToServer(Value obj)
        {
            if (obj == null)
                return null;

            Connectivity.Content.Objects.LocalizedName result = new Connectivity.Content.Objects.LocalizedName();
            result.LanguageId = obj.lang;
            result.Name = obj.Value1;

            return result;
        }

        /// <summary>
        /// Mirrors the Category converter for a parameter. CategoryParameter1 holds the
        /// subparameters, which are converted by recursion through the array overload.
        /// </summary>
        public static Connectivity.Content.Objects.CategoryParameter ClientToServer(CategoryParameter obj)
        {
            if (obj == null)
                return null;

            Connectivity.Content.Objects.CategoryParameter result = new Connectivity.Content.Objects.CategoryParameter();

            result.Attributes = ClientToServer(obj.Attributes);
            result.BaseParamName = obj.BaseParamName;
            result.SubParametersArray  = ClientToServer(obj.CategoryParameter1);
            result.DisplayNames = ClientToServer(obj.DisplayName);
            result.DisplayName = obj.DisplayName1;
            // Follows the same DisplayNameId rule as categories: empty or null gives Guid.Empty,
            // and anything else must parse as a Guid.
            result.DisplayNameId = string.IsNullOrEmpty(obj.DisplayNameId) ? Guid.Empty : new Guid(obj.DisplayNameId);
            result.InternalName = obj.InternalName;
            result.IsDefinitionOnly = obj.isDefOnly;
            result.IsLocalizable = obj.isLocalizable;
            result.IsModifier = obj.isModifier;
            result.IsOptional = obj.isOptional;
            result.NoIndex = obj.NoIndex;
            result.Type = obj.UnitType;

            return result;
        }

        /// <summary>
        /// A null list gives null, but an empty list gives an empty array, so the client sees an
        /// empty Subcategories array for a leaf category.
        /// </summary>
        public static Category[] ServerToClient(Connectivity.Content.Objects.CategoryList objs)
        {
            if (objs == null)
                return null;
            
            Category[] result = new Category[objs.Count];
            int i = 0;
            // The typed foreach casts each element to the server Category before it is converted.
            foreach (Connectivity.Content.Objects.Category obj in objs)
            {
                result[i++] = ServerToClient(obj);
            }

            return result;
        }
        /// <summary>
        /// Inverse of ClientToServer(Category); the nested attributes, parameters, names and
        /// subcategories go through their own ServerToClient overloads.
        /// </summary>
        public static Category ServerToClient(Connectivity.Content.Objects.Category obj)
        {
            if (obj == null)
                return null;

            Category result = new Category();
            result.Attributes = Conversion.ServerToClient(obj.Attributes);
            result.CategoryParameter = Conversion.ServerToClient(obj.ParametersArray);
            result.DisplayName = Conversion.ServerToClient(obj.DisplayNames);
            result.DisplayName1 = obj.DisplayName;
            // Guid.Empty becomes null, the same form that ClientToServer reads back as Guid.Empty.
            result.DisplayNameId = obj.DisplayNameId == Guid.Empty ? null : obj.DisplayNameId.ToString();
            result.DomainName = obj.DomainName;
            // A null icon gives null here, not the String.Empty that GetIconAsString would return.
            result.Icon = obj.Icon != null ? GetIconAsString(obj.Icon) : null;
            result.Id = obj.Id;
            result.InternalName = obj.InternalName;
            result.IsDomain = obj.IsDomainCategory;
            result.LastModDate = obj.LastModified;
            // DateTime.MinValue marks an absent date, so the flag is false for it and true for any
            // other value.
            result.LastModDateSpecified = obj.LastModified != DateTime.MinValue;
            result.Revision = obj.Revision;
            result.Subcategories = Conversion.ServerToClient(obj.Subcategories);

            return result;
        }

        /// <summary>
        /// Null or empty gives null, so an empty parameter array on the server arrives as null on
        /// the client.
        /// </summary>
        public static CategoryParameter[] ServerToClient(Connectivity.Content.Objects.CategoryParameter[] objs)
        {
            if (objs == null || objs.Length == 0)
                return null;

            int n = objs.Length;
            CategoryParameter[] result = new CategoryParameter[n];
            for (int i = 0; i < n; i++)
                result[i] = ServerToClient(objs[i]);

            return result;
        }

        /// <summary>
        /// Null or empty gives null. Otherwise each entry becomes a Value, with the key as lang and
        /// the value as Value1, in the dictionary's enumeration order.
        /// </summary>
        public static CCServerProxies.Content.Value[] ServerToClient(Connectivity.Content.Objects.LocalizedNameDictionary objs)
        {
            if (objs == null || objs.Count == 0)
                return null;

            CCServerProxies.Content.Value[] results = new CCServerProxies.Content.Value[objs.Count];
            int i = 0;
            foreach (System.Collections.DictionaryEntry de in objs)
            {
                results[i] = new CCServerProxies.Content.Value();
                results[i].lang = (String)de.Key;
                results[i].Value1 = (String)de.Value;
                i++;
            }
            return results;
        }

        /// <summary>
        /// Inverse of ClientToServer(CategoryParameter). DisplayNameId follows the same
        /// Guid.Empty-to-null rule, and subparameters recurse through the array overload.
        /// </summary>
        public static CategoryParameter ServerToClient(Connectivity.Content.Objects.CategoryParameter obj)
        {
            if (obj == null)
                return null;

            CategoryParameter result = new CategoryParameter();
            result.Attributes = Conversion.ServerToClient(obj.Attributes);
            result.BaseParamName = obj.BaseParamName;
            result.CategoryParameter1 = Conversion.ServerToClient(obj.SubParametersArray);
            result.DisplayName = Conversion.ServerToClient(obj.DisplayNames);
            result.DisplayName1 = obj.DisplayName;
            result.DisplayNameId = obj.DisplayNameId == Guid.Empty ? null : obj.DisplayNameId.ToString();
            result.InternalName = obj.InternalName;
            result.isDefOnly = obj.IsDefinitionOnly;
            result.isLocalizable = obj.IsLocalizable;
            result.isModifier = obj.IsModifier;
            result.isOptional = obj.IsOptional;
            result.NoIndex = obj.NoIndex;
            result.UnitType = obj.Type;

            return result;
        }

        /// <summary>
        /// Descriptors and their data travel in parallel arrays: aspectBlobs[i] belongs to objs[i].
        /// aspectBlobs must therefore be at least as long as objs, or the loop throws
        /// IndexOutOfRangeException. A null objs gives null.
        /// </summary>
        public static Connectivity.Content.Objects.FamilyAspect[] ClientToServer(CCServerProxies.Content.FamilyAspect[] objs, byte[][] aspectBlobs)
        {
            if (objs == null)
                return null;

            int n = objs.Length;
            Connectivity.Content.Objects.FamilyAspect[] results = new Connectivity.Content.Objects.FamilyAspect[n];
            for (int i = 0; i < n; i++)
                results[i] = ClientToServer(objs[i], aspectBlobs[i]);

            return results;
        }

        public static Connectivity.Content.Objects.FamilyAspect ClientToServer(CCServerProxies.Content.FamilyAspect obj, byte[] blob)
        {
            if (obj == null)
                return null;

            // The server aspect is built from the descriptor fields plus the separate blob, with
            // Guid.Empty as the first constructor argument.
            Connectivity.Content.Objects.FamilyAspect result = new Connectivity.Content.Objects.FamilyAspect(Guid.Empty, obj.AspectName, obj.Index, obj.Format, blob );

            return result;
        }

        /// <summary>
        /// Always returns a DBFilter, so a null client filter gives one with every member at its
        /// default.
        /// </summary>
        public static Connectivity.Content.Objects.DBFilter ClientToServer(CCServerProxies.Content.DBFilter filter)
        {
            Connectivity.Content.Objects.DBFilter result = new Connectivity.Content.Objects.DBFilter();
            if (filter != null)
            {
                result.FilterCategoriesContent = filter.filterCategoriesContent;
                result.FilterEmptyCategories = filter.filterEmptyCategories;
                result.FilterFeatures = filter.filterFeatures;
                result.FilterInvisibleCategories = filter.filterInvisibleCategories;
                result.FilterManufacturers = filter.filterManufacturers;
                result.FilterParts = filter.filterParts;
                result.FilterStandardOrgs = filter.filterStandardOrgs;
            }
            return result;
        }

        /// <summary>
        /// Splits each server aspect into a proxy descriptor and its raw data, with datas[i]
        /// holding the data for results[i]. Both come back null when the list is null or empty.
        /// datas is assigned before the early return because an out parameter must be set on every
        /// path.
        /// </summary>
        public static FamilyAspect[] ServerToClient_FamilyAspect(System.Collections.ArrayList objs, out byte[][] datas)
        {
            datas = null;
            if (objs == null || objs.Count == 0)
                return null;

            FamilyAspect[] results = new FamilyAspect[objs.Count];
            datas = new byte[objs.Count][];
            int i = 0;
            byte[] data;
            foreach (Connectivity.Content.Objects.FamilyAspect obj in objs)
            {
                results[i] = ServerToClient(obj, out data);
                datas[i] = data;
                i++;
            }

            return results;
        }

        /// <summary>
        /// data is set before the null check so the out parameter is assigned even when obj is
        /// null; Data travels beside the descriptor rather than inside it.
        /// </summary>
        public static FamilyAspect ServerToClient(Connectivity.Content.Objects.FamilyAspect obj, out byte[] data )
        {
            data = null;
            if (obj == null)
                return null;

            FamilyAspect result = new FamilyAspect();
            result.AspectName = obj.AspectName;
            result.Format = obj.Format;
            result.Index = obj.Index;
            data = obj.Data;

            return result;
        }

        /// <summary>
        /// Moniker becomes FamilyId, and the last modification date is written straight to the
        /// m_lastModDate member.
        /// </summary>
        public static Family ServerToClient(Connectivity.Content.Objects.Family obj)
        {
            if (obj == null)
                return null;

            Family result = new Family();
            result.FamilyId = obj.Moniker;
            result.RevisionId = obj.RevisionId;
            result.m_lastModDate = obj.LastModDate;
            return result;
        }

        /// <summary>
        /// Builds the client table of contents from its three lists, each converted by its suffixed
        /// helper; Lang becomes lang.
        /// </summary>
        public static TableOfContents ServerToClient(Connectivity.Content.Objects.TOC.TableOfContents obj)
        {
            if (obj == null)
                return null;

            TableOfContents result = new TableOfContents();
            result.Categories = Conversion.ServerToClient_TOCCategory(obj.Categories);
            result.Families = Conversion.ServerToClient_TOCFamily(obj.Families);
            result.Libraries = Conversion.ServerToClient_TOCLibrary(obj.Libraries);
            result.lang = obj.Lang;
            return result;
        }

        /// <summary>
        /// A null list gives null, but an empty one gives an empty array. Nested subcategories also
        /// come through here by recursion from ServerToClient(TOC.Category).
        /// </summary>
        public static TOCCategory[] ServerToClient_TOCCategory(System.Collections.ArrayList objs)
        {
            if (objs == null)
                return null;

            TOCCategory[] results = new TOCCategory[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.TOC.Category obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }
        public static TOCCategory ServerToClient(Connectivity.Content.Objects.TOC.Category obj)
        {
            if (obj == null)
                return null;

            TOCCategory result = new TOCCategory();
            result.DisplayName = obj.DisplayName;
            result.Families = Conversion.ServerToClient_TOCFamilyRef(obj.Families);
            // Hidden is tested for null, and the Specified flag only goes true when
            // the server gave a value. When it is absent, Hidden keeps its default.
            result.HiddenSpecified = obj.Hidden != null;
            if (obj.Hidden != null)
                result.Hidden = (bool)obj.Hidden;
            result.InternalName = obj.CategoryId;
            result.Library = obj.LibraryId;
            result.Mnemonic = obj.RefName;
            result.Parameters = Conversion.ServerToClient_TOCCategoryParameter(obj.Parameters);
            result.RevisionId = obj.RevisionId;
            result.SpecialAuthoring = obj.SpecialAuthoring;
            result.SubCategories = Conversion.ServerToClient_TOCCategory(obj.SubCategories);
            // The "u" format writes yyyy-MM-dd HH:mm:ssZ and appends the Z without converting the
            // time, so the text shows the stored LastModified value as it is.
            result.VersionTime = obj.LastModified.ToString("u");

            return result;
        }

        /// <summary>
        /// A null list gives null and an empty list an empty array; each element is cast to the
        /// server DerivedFamily.
        /// </summary>
        public static DerivedFamilyLink[] ServerToClient_DerivedFamilyLink(System.Collections.ArrayList objs)
        {
            if (objs == null)
                return null;

            DerivedFamilyLink[] results = new DerivedFamilyLink[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.DerivedFamily obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }

        /// <summary>
        /// Null or empty gives null; each element is cast to TOC.Family and converted in order.
        /// </summary>
        public static TOCFamily[] ServerToClient_TOCFamily( System.Collections.ArrayList objs )
        {
            if (objs == null || objs.Count == 0)
                return null;

            TOCFamily[] results = new TOCFamily[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.TOC.Family obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }

        /// <summary>
        /// Null or empty gives null; each element is cast to the server CategoryIcon and converted
        /// in order.
        /// </summary>
        public static CCServerProxies.Content.CategoryIcon[] ServerToClient_CategoryIcon(System.Collections.ArrayList objs)
        {
            if (objs == null || objs.Count == 0)
                return null;

            CCServerProxies.Content.CategoryIcon[] results = new CCServerProxies.Content.CategoryIcon[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.CategoryIcon obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }
        /// <summary>
        /// HealthStatus is tested for null, and a missing value gives 0 with HealthStatusSpecified
        /// false.
        /// </summary>
        public static TOCFamily ServerToClient(Connectivity.Content.Objects.TOC.Family obj)
        {
            if (obj == null)
                return null;

            TOCFamily result = new TOCFamily();
            result.Description = obj.Description;
            result.DisplayName = obj.DisplayName;
            result.HealthStatusSpecified = obj.HealthStatus != null;
            result.HealthStatus = (obj.HealthStatus != null) ? (int)obj.HealthStatus : 0;
            result.InternalName = obj.FamilyId;
            result.LastModifiedTime = obj.LastModified.ToString("u");
            result.Library = obj.LibraryId;
            result.Manufacturer = obj.Manufacturer;
            result.RevisionId = obj.RevisionId;
            result.StandardsOrg = obj.StandardsOrg;
            result.FromSource = obj.SourceLibId;
            // SourceLibId alone decides whether source data is present: the revision, moniker and
            // active flags copy its Specified state. With an empty SourceLibId all four are
            // unspecified, even if SourceFamilyId is set.
            result.FromSourceSpecified = (obj.SourceLibId != Guid.Empty);
            result.SourceRevisionId = obj.SourceRevId;
            result.SourceRevisionIdSpecified = result.FromSourceSpecified;
            result.SourceMoniker = obj.SourceFamilyId;
            result.SourceMonikerSpecified = result.FromSourceSpecified;
            result.SourceActive = obj.SourceActive;
            result.SourceActiveSpecified = result.FromSourceSpecified;

            return result;
        }

        public static TOCCategoryParameter[] ServerToClient_TOCCategoryParameter(System.Collections.ArrayList objs)
        {
            if (objs == null || objs.Count == 0)
                return null;

            TOCCategoryParameter[] results = new TOCCategoryParameter[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.TOC.CategoryParameter obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }

        /// <summary>
        /// For DefOnly, Optional, Repeatable and Localized, the Specified flag equals the value
        /// itself, so a false value is sent as unspecified and only true values are marked present.
        /// </summary>
        public static TOCCategoryParameter ServerToClient(Connectivity.Content.Objects.TOC.CategoryParameter obj)
        {
            if (obj == null)
                return null;

            TOCCategoryParameter result = new TOCCategoryParameter();
            result.AppliesToMember = obj.AppliesToMember;
            result.DefinitionOnly = obj.DefOnly;
            result.DefinitionOnlySpecified = obj.DefOnly;
            result.DisplayName = obj.DisplayName;
            result.IndexedSearch = obj.Indexed;
            result.InternalName = obj.CatParamId;
            result.Mnemonic = obj.RefName;
            result.Optional = obj.Optional;
            result.OptionalSpecified = obj.Optional;
            result.Repeatable = obj.Repeatable;
            result.RepeatableSpecified = obj.Repeatable;
            result.SubParameters = Conversion.ServerToClient_TOCCategoryParameter(obj.SubParameters);
            result.UnitType = obj.UnitType;
            result.UsesDefinition = obj.BaseParamId;
            // UsesDefinition counts as present only when BaseParamId is not Guid.Empty.
            result.UsesDefinitionSpecified = (obj.BaseParamId != Guid.Empty);
            result.ValueLocalized = obj.Localized;
            result.ValueLocalizedSpecified = obj.Localized;
            result.ValueType = obj.DataType;

            return result;
        }

        /// <summary>
        /// Null or empty gives null; each element is cast to TOC.FamilyRef and converted in order.
        /// </summary>
        public static TOCFamilyRef[] ServerToClient_TOCFamilyRef(System.Collections.ArrayList objs)
        {
            if (objs == null || objs.Count == 0)
                return null;

            TOCFamilyRef[] results = new TOCFamilyRef[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.TOC.FamilyRef obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }

        /// <summary>
        /// A family reference keeps only its FamilyId, copied into InternalName.
        /// </summary>
        public static TOCFamilyRef ServerToClient(Connectivity.Content.Objects.TOC.FamilyRef obj)
        {
            if (obj == null)
                return null;

            TOCFamilyRef result = new TOCFamilyRef();
            result.InternalName = obj.FamilyId;

            return result;
        }

        /// <summary>
        /// Null or empty gives null; each element is cast to TOC.Library and converted in order.
        /// </summary>
        public static TOCLibrary[] ServerToClient_TOCLibrary(System.Collections.ArrayList objs)
        {
            if (objs == null || objs.Count == 0)
                return null;

            TOCLibrary[] results = new TOCLibrary[objs.Count];
            int i = 0;
            foreach (Connectivity.Content.Objects.TOC.Library obj in objs)
            {
                results[i++] = ServerToClient(obj);
            }

            return results;
        }

        /// <summary>
        /// Copies DisplayName and RevisionId, and LibraryId becomes InternalName.
        /// </summary>
        public static TOCLibrary ServerToClient(Connectivity.Content.Objects.TOC.Library obj)
        {
            if (obj == null)
                return null;

            TOCLibrary result = new TOCLibrary();
            result.DisplayName = obj.DisplayName;
            result.InternalName = obj.LibraryId;
            result.RevisionId = obj.RevisionId;

            return result;
        }

        /// <summary>
        /// Null gives null, and an empty list gives an empty array; otherwise the array is sized
        /// from Count and filled in list order.
        /// </summary>
        public static Family[] ServerToClient_Family(System.Collections.ArrayList srvFamilies)
        {
            if (srvFamilies == null)
                return null;

            int n = srvFamilies.Count;
            Family[] results = new Family[n];
            int i = 0;
            foreach (Connectivity.Content.Objects.Family f in srvFamilies)
            {
                results[i] = Conversion.ServerToClient(f);
                i++;
            }
            return results;
        }

        /// <summary>
        /// Re-encodes any image as JPEG before the base64 step, whatever its original format, so
        /// GetBitmapFromString later yields a JPEG-decoded bitmap. A null image gives String.Empty.
        /// </summary>
        public static string GetBitmapAsString(System.Drawing.Image icon)
        {
            if (icon == null)
                return String.Empty;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                icon.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Null or empty text gives null. Otherwise the base64 text is decoded and must hold image
        /// data that the Bitmap constructor can read.
        /// </summary>
        public static System.Drawing.Bitmap GetBitmapFromString(string iconData)
        {
            if (iconData == null || iconData.Length == 0)
                return null;

            // The stream is not disposed here: a Bitmap reads from its stream for as long as it
            // lives, and a MemoryStream holds nothing that the collector does not free with it.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(iconData));
            return new System.Drawing.Bitmap(ms);
        }

        /// <summary>
        /// Saves the icon in its own icon format and returns the bytes as base64; a null icon gives
        /// String.Empty.
        /// </summary>
        public static string GetIconAsString(System.Drawing.Icon icon)
        {
            if (icon == null)
                return String.Empty;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                icon.Save(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// The stream is disposed as soon as the Icon constructor returns, so the icon must take
        /// its data during construction. Null or empty text gives null.
        /// </summary>
        public static System.Drawing.Icon GetIconFromString(string iconData)
        {
            if (iconData == null || iconData.Length == 0)
                return null;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(iconData)))
            {
                return new System.Drawing.Icon(ms);
            }
        }
    }
}
