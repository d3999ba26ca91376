/*
 * Exposes a content library service to desktop clients through one shared provider object. Callers
 * get it from Factory, which creates a current system principal if none exists and passes the
 * security context's ticket to SetDBLocation. Each operation then opens a scope with
 * SystemPrincipal.Assign, using the current principal's token and, in most calls, the library
 * name. Inside that scope it creates a fresh ContentService and forwards the call. Client
 * arguments are converted with Conversion.ClientToServer, and results are converted back with
 * ServerToClient variants before the scope is disposed. Apart from GetLibraryInfo's empty-name
 * shortcut, every operation dereferences SystemPrincipal.CurrentPrincipal, so it must be non-null
 * when they run; Factory is where the shown code assigns it.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using Connectivity.Content;
using Connectivity.Content.Objects;
using Connectivity.Content.Services;
using Connectivity.Core;
using Connectivity.Core.Security;

namespace CCServerProxies.Desktop
{
	/// <summary>
	/// Adapts the client-facing content interface to ContentService. Its only field is the static
	/// shared instance, so one object serves every caller, and all per-call context comes from
	/// SystemPrincipal and the arguments.
	/// </summary>
	public class ContentProvider : CCServerProxies.Content.Interface
	{
		/// <summary>
		/// Created once when the type is initialized. Factory returns this same instance on every
		/// call, so nothing specific to one caller can be kept on the object itself.
		/// </summary>
		private static readonly CCServerProxies.Content.Interface m_Singleton = new CCServerProxies.Desktop.ContentProvider();
		
		/// <summary>
		/// If no principal is set yet, the parameterless Assign is called before the principal is
		/// dereferenced on the next line; without that step, SetDBLocation would be called on null.
		/// The ticket is passed to SetDBLocation on every call, even when a principal already
		/// existed. A null secCtxt throws before the instance is returned.
		/// </summary>
		public static CCServerProxies.Content.Interface Factory(CCServerProxies.Security.SecurityContext secCtxt)
		{
			if (SystemPrincipal.CurrentPrincipal == null) SystemPrincipal.Assign();

			SystemPrincipal.CurrentPrincipal.SetDBLocation(secCtxt.Ticket);
			return (m_Singleton);
		}

		/// <summary>
		/// Returns a new ContentService on every read, so no service state carries over between
		/// operations. Each method below reads this property exactly once per call.
		/// </summary>
		private static ContentService Service
		{
			get { return new ContentService(); }
		}

		#region Library
		public CCServerProxies.Content.Category[] GetCategories(CCServerProxies.Security.SecurityContext secCtxt, string libName, string strDomain, string strLanguage)
		{
			// The using block disposes whatever Assign returns when the method leaves, including
			// when the service call or the conversion throws. The conversion back to client
			// objects therefore runs while the library scope is still open; the same pattern
			// repeats in every method below.
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				CategoryList objS = Service.GetCategories(strDomain, strLanguage);
				return (Conversion.ServerToClient(objS));
			}
		}

		/// <summary>
		/// The client category is converted before the service call, and parentCatName, a Guid, is
		/// passed straight through to AddCategory.
		/// </summary>
		public void AddCategory(CCServerProxies.Security.SecurityContext secCtxt, string libName, string domainName, CCServerProxies.Content.Category cat, System.Guid parentCatName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.AddCategory(domainName, Conversion.ClientToServer(cat), parentCatName);
			}
		}

		/// <summary>
		/// The whole array is converted in one call and sent to the service as a single
		/// AddCategories request, not one request per category.
		/// </summary>
		public void AddCategories(CCServerProxies.Security.SecurityContext secCtxt, string libName, string domainName, CCServerProxies.Content.Category[] cats)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.AddCategories(domainName, Conversion.ClientToServer(cats));
			}
		}

		public void CompleteUpdate(CCServerProxies.Security.SecurityContext secCtxt, string libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.CompleteUpdate();
			}
		}

		public void DeleteCategory(CCServerProxies.Security.SecurityContext secCtxt, string libName, string strDomain, string categoryName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.DeleteCategory(strDomain, categoryName);
			}
		}

		public void DeleteFamily(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid moniker)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.DeleteFamily(moniker);
			}
		}
		
		/// <summary>
		/// Several service calls return an untyped ArrayList, and overloads cannot differ by return
		/// type alone. That is why each element type has its own suffixed conversion, here the
		/// CategoryIcon one.
		/// </summary>
		public CCServerProxies.Content.CategoryIcon[] FindCategoryIcons(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid[] categoryIds)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList objS = Service.FindCategoryIcons(categoryIds);
				return (Conversion.ServerToClient_CategoryIcon(objS));
			}
		}
		
		/// <summary>
		/// The ArrayList from GetAllDirtyFamilies goes through the Family-suffixed conversion, as
		/// GetFamiliesByMonikers does below.
		/// </summary>
		public CCServerProxies.Content.Family[] GetAllDirtyFamilies(CCServerProxies.Security.SecurityContext secCtxt, string libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList objS = Service.GetAllDirtyFamilies();
				return (Conversion.ServerToClient_Family(objS));
			}
		}

		/// <summary>
		/// Aspect metadata comes back as the return value, while the binary contents come back
		/// separately through aspectBlobs. Both are produced by the same conversion call from the
		/// service's ArrayList.
		/// </summary>
		public CCServerProxies.Content.FamilyAspect[] GetAllFamilyAspects(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid familyId, out byte[][] aspectBlobs)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList objS = Service.GetAllFamilyAspects(familyId);

				CCServerProxies.Content.FamilyAspect[] returnVal = Conversion.ServerToClient_FamilyAspect(objS, out aspectBlobs);

				return (returnVal);
			}
		}

		public CCServerProxies.Content.Family GetFamilyByMoniker(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid moniker)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				CCServerProxies.Content.Family returnVal = Conversion.ServerToClient(Service.GetFamilyByMoniker(moniker));

				return (returnVal);
			}
		}

		/// <summary>
		/// aspectName and index are passed with familyId to pick one aspect. The conversion returns
		/// its metadata and fills data with its bytes.
		/// </summary>
		public CCServerProxies.Content.FamilyAspect GetFamilyAspect(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid familyId, string aspectName, string index, out byte[] data)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.FamilyAspect fa = Service.GetFamilyAspect(familyId, aspectName, index);

				CCServerProxies.Content.FamilyAspect returnVal = Conversion.ServerToClient(fa, out data);

				return (returnVal);
			}
		}

		/// <summary>
		/// Many families and one aspect name: monikers lists the families, and the result pairs
		/// metadata with aspectBlobs through a single conversion.
		/// </summary>
		public CCServerProxies.Content.FamilyAspect[] GetFamilyAspectsByMonikers(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid[] monikers, string aspectName, out byte[][] aspectBlobs)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList objS = Service.GetFamilyAspectsByMonikers(monikers, aspectName);

				CCServerProxies.Content.FamilyAspect[] returnVal = Conversion.ServerToClient_FamilyAspect(objS, out aspectBlobs);

				return (returnVal);
			}
		}

		/// <summary>
		/// One family and several aspect names, served by the service's
		/// GetFamilyAspectsByAspectNames. The out array is named datas here but is filled by the
		/// same conversion as aspectBlobs.
		/// </summary>
		public CCServerProxies.Content.FamilyAspect[] GetFamilyAspects(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid familyId, string[] aspectNames, out byte[][] datas)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList objS = Service.GetFamilyAspectsByAspectNames(familyId, aspectNames);

				CCServerProxies.Content.FamilyAspect[] returnVal = Conversion.ServerToClient_FamilyAspect(objS, out datas);

				return (returnVal);
			}
		}

		/// <summary>
		/// Spans several libraries, so Assign gets only the token and no library name. The set of
		/// libraries is given by libraryIds instead.
		/// </summary>
		public CCServerProxies.Content.TableOfContents GetMergedTableOfContents(CCServerProxies.Security.SecurityContext secCtxt, string lang, long[] libraryIds)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token))
			{
				CCServerProxies.Content.TableOfContents returnVal = Conversion.ServerToClient(Service.GetMergedTableOfContents(lang, libraryIds));

				return (returnVal);
			}
		}

		/// <summary>
		/// Forwards to GetObjectDataAspects, passing idObject and the type and data namespace
		/// strings. The service's string array is returned without conversion.
		/// </summary>
		public string[] GetFamilyAspectNamesByMoniker(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid idObject, string strTypeNamespace, string strTypeName, string strDataNamespace)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				string[] datas = Service.GetObjectDataAspects(idObject, strTypeNamespace, strTypeName, strDataNamespace);

				return (datas);
			}
		}

		/// <summary>
		/// Same lookup as the previous method with strDataAspect added, forwarded to
		/// GetObjectDataIndexes.
		/// </summary>
		public string[] GetFamilyAspectIndexNamesByMoniker(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid idObject, string strTypeNamespace, string strTypeName, string strDataNamespace, string strDataAspect)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				string[] datas = Service.GetObjectDataIndexes(idObject, strTypeNamespace, strTypeName, strDataNamespace, strDataAspect);

				return (datas);
			}
		}

		/// <summary>
		/// The service call takes no argument, so libraryName reaches it only through the Assign
		/// scope opened here.
		/// </summary>
		public System.Guid GetLibraryId(CCServerProxies.Security.SecurityContext secCtxt, string libraryName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libraryName))
			{
				System.Guid returnVal = Service.GetLibraryId();
				return (returnVal);
			}
		}

		public System.Guid GetObjectVersion(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid idObject, string strTypeNamespace, string strTypeName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				System.Guid returnVal = Service.GetObjectVersion(idObject, strTypeNamespace, strTypeName);
				return (returnVal);
			}
		}

		public CCServerProxies.Content.Family[] GetFamiliesByMonikers(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid[] monikers)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList objS = Service.GetFamiliesByMonikers(monikers);
				return (Conversion.ServerToClient_Family(objS));
			}
		}

		/// <summary>
		/// The service's int result is returned as is, with no conversion.
		/// </summary>
		public int NeedsUpdate(CCServerProxies.Security.SecurityContext secCtxt, string libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return Service.NeedsUpdate();
			}
		}

		/// <summary>
		/// The query is converted to its server form, but the XmlNode result goes back to the
		/// client unchanged.
		/// </summary>
		public XmlNode Search(CCServerProxies.Security.SecurityContext secCtxt, string libName, CCServerProxies.Content.ContentQuery query, bool recurse)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.Search(Conversion.ClientToServer(query), recurse));
			}
		}

		/// <summary>
		/// displayNames and attributes are each converted, while strDomain, internalName and icon
		/// are forwarded as given.
		/// </summary>
		public void UpdateCategory(CCServerProxies.Security.SecurityContext secCtxt, string libName, string strDomain, Guid internalName, CCServerProxies.Content.Value[] displayNames, string icon, CCServerProxies.Content.CategoryAttribute[] attributes)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.UpdateCategory(strDomain, internalName, Conversion.ClientToServer(displayNames), icon, Conversion.ClientToServer(attributes));
			}
		}

		/// <summary>
		/// Three steps in order: pair the client aspects with their blobs into server aspects,
		/// update the family named by id and revisionId, then convert the family the service
		/// returns. The caller therefore sees the service's result, not its own input.
		/// </summary>
		public CCServerProxies.Content.Family UpdateFamily(CCServerProxies.Security.SecurityContext secCtxt, string libName, string lang, System.Guid id, System.Guid revisionId, CCServerProxies.Content.FamilyAspect[] aspects, byte[][] aspectBlobs)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.FamilyAspect[] fas = Conversion.ClientToServer(aspects, aspectBlobs);

				Connectivity.Content.Objects.Family fnew = Service.UpdateFamily(lang, id, revisionId, fas);

				CCServerProxies.Content.Family family = Conversion.ServerToClient(fnew);

				return (family);
			}
		}
		#endregion
		
		#region Admin
		/// <summary>
		/// The single parameter is converted before it is added to the category identified by
		/// strDomain and internalName.
		/// </summary>
		public void AddCategoryParameter(CCServerProxies.Security.SecurityContext secCtxt, string libName, string strDomain, Guid internalName, CCServerProxies.Content.CategoryParameter param)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.AddCategoryParameter(strDomain, internalName, Conversion.ClientToServer(param));
			}
		}

		/// <summary>
		/// The raw bytes, format and index go to the service without conversion, and nothing is
		/// returned.
		/// </summary>
		public void AddFamilyAspect(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid internalName, Guid revisionId, string aspect, string index, string format, byte[] data)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.AddFamilyAspect(internalName, revisionId, aspect, index, format, data);
			}
		}

		/// <summary>
		/// Unlike AddFamilyAspect, this returns the family the service hands back after the
		/// deletion, converted for the client.
		/// </summary>
		public CCServerProxies.Content.Family DeleteFamilyAspect(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid familyID, Guid revisionID, string aspectID, string index)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.Family fnew = Service.DeleteFamilyAspect(familyID, revisionID, aspectID, index);
				CCServerProxies.Content.Family family = Conversion.ServerToClient(fnew);

				return (family);
			}
		}

		public void DeleteCategoryParameter(CCServerProxies.Security.SecurityContext secCtxt, string libName, string strDomain, Guid internalName, Guid paramInternalName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.DeleteCategoryParameter(strDomain, internalName, paramInternalName);
			}
		}

		/// <summary>
		/// The ArrayList from GetFamilyRowCatParamVals goes through the unsuffixed ArrayList
		/// overload of ServerToClient.
		/// </summary>
		public CCServerProxies.Content.CategoryParameterValue[] GetFamilyRowCatParams(CCServerProxies.Security.SecurityContext secCtx, string libraryName, Guid[] familyMonikers, string[] rowIds, Guid[] paramMonikers, string language)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libraryName))
			{
				ArrayList objS = Service.GetFamilyRowCatParamVals(familyMonikers, rowIds, paramMonikers, language);
				return (Conversion.ServerToClient(objS));
			}
		}

		/// <summary>
		/// The source library is given as a numeric srcLibraryId here, whereas AddFamilyFromLibrary
		/// below takes a Guid srcLibraryMoniker. Both methods convert aspects and blobs first and
		/// return the converted new family.
		/// </summary>
		public CCServerProxies.Content.Family AddFamily(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.String lang, System.Guid moniker, System.Int64 srcLibraryId, System.Guid srcMoniker, System.Guid srcRevisionId, System.Boolean srcActive, CCServerProxies.Content.FamilyAspect[] aspects, System.Byte[][] aspectBlobs)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.FamilyAspect[] fas = Conversion.ClientToServer(aspects, aspectBlobs);

				Connectivity.Content.Objects.Family fnew = Service.AddFamily(lang, moniker, srcLibraryId, srcMoniker, srcRevisionId, srcActive, fas);

				CCServerProxies.Content.Family family = Conversion.ServerToClient(fnew);

				return (family);
			}
		}

		public CCServerProxies.Content.Family AddFamilyFromLibrary(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.String lang, System.Guid moniker, System.Guid srcLibraryMoniker, System.Guid srcMoniker, System.Guid srcRevisionId, System.Boolean srcActive, CCServerProxies.Content.FamilyAspect[] aspects, System.Byte[][] aspectBlobs)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.FamilyAspect[] fas = Conversion.ClientToServer(aspects, aspectBlobs);

				Connectivity.Content.Objects.Family fnew = Service.AddFamilyFromLibrary(lang, moniker, srcLibraryMoniker, srcMoniker, srcRevisionId, srcActive, fas);

				CCServerProxies.Content.Family family = Conversion.ServerToClient(fnew);

				return (family);
			}
		}

		/// <summary>
		/// Forwards the moniker to the service's DeleteDerivedFamilyLink_BumpRevision; nothing is
		/// returned to the caller.
		/// </summary>
		public void DeleteDerivedFamilyLink(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid moniker)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Service.DeleteDerivedFamilyLink_BumpRevision(moniker);
			}
		}

		/// <summary>
		/// libraryId is a long, matching the numeric source id that AddFamily uses.
		/// </summary>
		public CCServerProxies.Content.Family AddDerivedFamily(CCServerProxies.Security.SecurityContext secCtxt, string libName, long libraryId, Guid familyId)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.Family fnew = Service.AddDerivedFamily(libraryId, familyId);

				CCServerProxies.Content.Family family = Conversion.ServerToClient(fnew);

				return (family);
			}
		}

		/// <summary>
		/// The service returns an ArrayList, so the DerivedFamilyLink-suffixed conversion builds
		/// the typed array.
		/// </summary>
		public CCServerProxies.Content.DerivedFamilyLink[] GetDerivedFamilyLinksByFamilyMonikers(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid[] monikerArray)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				ArrayList scol = Service.GetDerivedFamilyLinksByFamilyMonikers(monikerArray);
				CCServerProxies.Content.DerivedFamilyLink[] dfls = Conversion.ServerToClient_DerivedFamilyLink(scol);
				return (dfls);
			}
		}

		/// <summary>
		/// The service returns a DerivedFamily, which the single-object ServerToClient overload
		/// turns into a client DerivedFamilyLink.
		/// </summary>
		public CCServerProxies.Content.DerivedFamilyLink UpdateDerivedFamilyLink(CCServerProxies.Security.SecurityContext secCtxt, string libName, System.Guid moniker, System.Int64 srcLibraryId, System.Guid srcRevisionId, System.Boolean active)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.DerivedFamily dfls = Service.UpdateDerivedFamilyLink_BumpRevision(moniker, srcLibraryId, srcRevisionId, active);
				CCServerProxies.Content.DerivedFamilyLink dfl = Conversion.ServerToClient(dfls);
				return (dfl);
			}
		}

		/// <summary>
		/// Takes only the library name and no security context. It still reads CurrentPrincipal, so
		/// it depends on a principal being set just as the other operations do.
		/// </summary>
		public bool GetReadOnly(System.String libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return Service.GetLibraryReadOnly();
			}
		}
		#endregion

		#region Category
		/// <summary>
		/// The service returns a typed Domain array, so an array overload of ServerToClient is used
		/// instead of a suffixed ArrayList one.
		/// </summary>
		public CCServerProxies.Content.Domain[] GetCategoryDomains(CCServerProxies.Security.SecurityContext secCtxt, string libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.Domain[] objS = Service.GetCategoryDomains();
				return (Conversion.ServerToClient(objS));
			}
		}

		/// <summary>
		/// The service's long result is returned directly.
		/// </summary>
		public long AddCategoryDomain(CCServerProxies.Security.SecurityContext secCtxt, string libName, string domainName, bool hidden)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.AddCategoryDomain(domainName, hidden));
			}
		}

		/// <summary>
		/// The three bool flags are forwarded unchanged to the service's GetCategory, and the
		/// single category it returns is converted.
		/// </summary>
		public CCServerProxies.Content.Category GetCategory(CCServerProxies.Security.SecurityContext secCtxt, string libName, string domainName, string categoryName, string strLanguage, bool getParams, bool getSubcats, bool getAttributes)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.Category objS = Service.GetCategory(domainName, categoryName, strLanguage, getParams, getSubcats, getAttributes);
				return (Conversion.ServerToClient(objS));
			}
		}
		#endregion

		#region Content
		public CCServerProxies.Content.LibraryInfo GetLibraryInfo(CCServerProxies.Security.SecurityContext secCtxt, string libName)
		{
			// An empty libName returns a default-constructed LibraryInfo without opening a scope
			// or creating a service. A null libName throws NullReferenceException at the Length
			// check.
			if (libName.Length == 0)
				return (new CCServerProxies.Content.LibraryInfo());

			// The fully qualified names resolve to the same SystemPrincipal type used elsewhere in
			// the file through the using directive.
			using (Connectivity.Core.Security.SystemPrincipal.Assign(Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.LibraryInfo libraryInfo = Service.GetLibraryInfo();
				CCServerProxies.Content.LibraryInfo returnVal = Conversion.ServerToClient(libraryInfo);

				return (returnVal);
			}
		}

		public CCServerProxies.Content.TableOfContents GetTableOfContents2(CCServerProxies.Security.SecurityContext secCtxt, string libName, string lang)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				CCServerProxies.Content.TableOfContents returnVal = Conversion.ServerToClient(Service.GetTableOfContents2(lang));

				return (returnVal);
			}
		}

		/// <summary>
		/// Returns the service's Guid directly; unlike GetTableOfContents2, no language is needed.
		/// </summary>
		public Guid GetTableOfContentsVersion(CCServerProxies.Security.SecurityContext secCtxt, string libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return Service.GetTableOfContentsVersion();
			}
		}


		/// <summary>
		/// Round trip: the client object is converted, the service applies it, and the converted
		/// reply is returned. The caller gets the service's version rather than its own input.
		/// </summary>
		public CCServerProxies.Content.LibraryInfo UpdateLibraryInfo(CCServerProxies.Security.SecurityContext secCtxt, string libName, CCServerProxies.Content.LibraryInfo libraryInfo)
		{
			using (Connectivity.Core.Security.SystemPrincipal.Assign(Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				Connectivity.Content.Objects.LibraryInfo resLibraryInfo = Service.UpdateLibraryInfo(Conversion.ClientToServer(libraryInfo));
				CCServerProxies.Content.LibraryInfo returnVal = Conversion.ServerToClient(resLibraryInfo);
				return (returnVal);
			}
		}

		#endregion

		#region CDP
		/// <summary>
		/// Only the filter is converted; the Guid array from the service is returned as is.
		/// </summary>
		public Guid[] GetCategoryRoots(CCServerProxies.Security.SecurityContext secCtxt, string libName, CCServerProxies.Content.DBFilter filter)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoryRoots(Conversion.ClientToServer(filter)));
			}
		}

		/// <summary>
		/// ParentCat and recursive are passed through to the service together with the converted
		/// filter.
		/// </summary>
		public Guid[] GetCategoriesByParent(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid ParentCat, bool recursive, CCServerProxies.Content.DBFilter filter)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoriesByParent(ParentCat, recursive, Conversion.ClientToServer(filter)));
			}
		}

		/// <summary>
		/// Forwards the category and property id arrays plus the language, and returns the
		/// service's string array unconverted.
		/// </summary>
		public string[] GetCategoryPropertyValues(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid[] catIds, Guid[] propIds, string lang)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoryPropertyValues(catIds, propIds, lang));
			}
		}

		public string[] GetFamilyPropertyValues(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid[] famIds, Guid[] propIds, string lang)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetFamilyPropertyValues(famIds, propIds, lang));
			}
		}

		/// <summary>
		/// The converted filter goes with parentCat to the service, and the Guid array comes back
		/// unconverted.
		/// </summary>
		public Guid[] GetFamiliesByCategory(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid parentCat, CCServerProxies.Content.DBFilter filter)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetFamiliesByCategory(parentCat, Conversion.ClientToServer(filter)));
			}
		}

		public Guid GetParentCategory(CCServerProxies.Security.SecurityContext secCtx, string libName, Guid categoryId)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetParentCategory(categoryId));
			}
		}

		public Guid[] GetAllFamilies(CCServerProxies.Security.SecurityContext secCtx, string libName)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				// libName is used twice: to open the scope and as the argument to
				// GetAllFamilyGuids.
				return (Service.GetAllFamilyGuids(libName));
			}
		}

		public Guid[] GetCategoryParametersByCategory(CCServerProxies.Security.SecurityContext secCtx, string libName, Guid categoryId, bool allCategoryParameters)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoryParametersByCategory(categoryId, allCategoryParameters));
			}
		}

		/// <summary>
		/// Forwards parameterId to the service's GetCategoryParametersByCategoryParameter.
		/// </summary>
		public Guid[] GetCategoryParametersByParameter(CCServerProxies.Security.SecurityContext secCtx, string libName, Guid parameterId)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoryParametersByCategoryParameter(parameterId));
			}
		}

		public string[] GetCategoryParameterPropertyValues(CCServerProxies.Security.SecurityContext secCtx, string libName, Guid[] catParamIds, Guid[] props, string lang)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoryParameterPropertyValues(catParamIds, props, lang));
			}
		}
		#endregion

		#region Categories by family
		/// <summary>
		/// Returns the service's Guid array for the family without conversion.
		/// </summary>
		public Guid[] GetCategoriesByFamily(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid famId)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoriesByFamily(famId));
			}
		}

		/// <summary>
		/// treeType is an int forwarded unchanged, and the tree comes back from the service as a
		/// single string.
		/// </summary>
		public string GetCategoryTreeByFamily(CCServerProxies.Security.SecurityContext secCtxt, string libName, Guid familyGuid, int treeType, string lang)
		{
			using (SystemPrincipal.Assign(SystemPrincipal.CurrentPrincipal.Token, libName))
			{
				return (Service.GetCategoryTreeByFamily(familyGuid, treeType, lang));
			}
		}
		#endregion
	}
}
