using System;
using Connectivity.Core.Services;
using CCServerProxies.Security;
using CCServerProxies.KnowledgeLibrary;

namespace CCServerProxies.Desktop
{
    public class KnowledgeLibraryProvider : KnowledgeLibrary.Interface
    {
        /// <summary>
        /// One instance serves every caller. State specific to a caller lives on the current
        /// principal, never on this object.
        /// </summary>
        private static readonly KnowledgeLibrary.Interface m_Singleton =
            new KnowledgeLibraryProvider();

        public static KnowledgeLibrary.Interface Factory(SecurityContext secCtxt)
        {
            // Makes sure a principal exists before SetDBLocation, which would otherwise
            // dereference a null CurrentPrincipal.
            if (Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal == null)
                Connectivity.Core.Security.SystemPrincipal.Assign();
            // Runs on every Factory call, not just the first, so the shared provider always works
            // against the database location named by the caller's ticket. The secCtxt passed to
            // the other methods is not read again.
            Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal.SetDBLocation(secCtxt.Ticket);
            return m_Singleton;
        }
        #region Overrides

        /// <summary>
        /// Each access builds a new KnowledgeLibraryService, so no service state carries over
        /// between calls.
        /// </summary>
        private static KnowledgeLibraryService Service
        {
            get { return new KnowledgeLibraryService(); }
        }

        static LibraryPartition m_dummyPartition;

        internal static LibraryPartition DCPartition
        {
            get
            {
                // Lazy creation without a lock: two threads racing here may each build a
                // partition, but both copies hold the same values, and the field is set only
                // once its partition is filled in.
                if (m_dummyPartition == null)
                {
                    LibraryPartition partition = new LibraryPartition();
                    partition.DispName = "Autodesk Desktop Content";
                    // "DC" is the only partition ID this provider reports, and
                    // GetAllLibraryPartitions always returns exactly this one.
                    partition.Id = "DC";
                    partition.UpdateAssocArray = null;
                    m_dummyPartition = partition;
                }

                return m_dummyPartition;
            }
        }

        /// <summary>
        /// Add knowledge library (Desktop Content supports multiple libraries)
        /// </summary>
        /// <param name="secCtxt"></param>
        /// <returns>KnowledgeLibrary object</returns>
        public KnowledgeLibrary.KnowledgeLibrary AddKnowledgeLibrary(SecurityContext secCtxt, string libraryName, Guid libraryGuid, string partitionId)
        {
            var l = Service.AddKnowledgeLibrary(libraryName, libraryGuid, partitionId);
            return Conversion.ServerToClient(l);
        }

        /// <summary>
        /// deletes a knoweldge library in the provider
        /// </summary>
        /// <param name="secCtxt"></param>
        /// <param name="libraryId"></param>
        public void DeleteLibraryById(SecurityContext secCtxt, Int64 libraryId)
        {
            Service.DeleteKnowledgeLibrary(libraryId);
        }

        /// <summary>
        /// deletes a knoweldge library in the provider
        /// </summary>
        /// <param name="secCtxt"></param>
        /// <param name="libraryName"></param>
        public void DeleteLibraryByName(SecurityContext secCtxt, string libraryName)
        {
            Service.DeleteKnowledgeLibrary(libraryName);
        }

        /// <summary>
        /// Returns an array of knowledge libraries that match the unique libraryGuids in the array parameter.
        /// </summary>
        /// <param name="secCtxt">Security context</param>
        /// <param name="libraryGuids">Library guids</param>
        /// <param name="partitionId">Specify the partition id</param>
        /// <returns></returns>
        public KnowledgeLibrary.KnowledgeLibrary[] FindKnowledgeLibraries(SecurityContext secCtxt, Guid[] libraryGuids, string partitionId)
        {
            // partitionId is not passed on; the lookup goes by GUID alone.
            var arList = Service.FindKnowledgeLibraries(libraryGuids);
            return Conversion.ServerToClient_KnowledgeLibrary(arList);
        }

        /// <summary>
        /// Gets all knowledge libraries assigned to specific ids
        /// </summary>
        /// <param name="secCtxt">Security context</param>
        /// <param name="ids">long array of ids</param>
        /// <returns>Collection</returns>
        public KnowledgeLibrary.KnowledgeLibrary[] FindKnowledgeLibrariesByIds(SecurityContext secCtxt, Int64[] ids)
        {
            var arList = Service.FindKnowledgeLibrariesByIds(ids);
            return Conversion.ServerToClient_KnowledgeLibrary(arList);
        }

        /// <summary>
        /// Gets all knowledge libraries assigned to specific libraries names
        /// </summary>
        /// <returns>Collection</returns>
        public KnowledgeLibrary.KnowledgeLibrary[] FindKnowledgeLibrariesByNames(SecurityContext secCtxt, string[] libnames)
        {
            var arList = Service.FindKnowledgeLibrariesByNames(libnames);
            return Conversion.ServerToClient_KnowledgeLibrary(arList);
        }

        /// <summary>
        /// Returns an array of knowledge libraries that match the unique partitionId. Includes the Desktop Content library in the set.
        /// </summary>
        /// <param name="secCtxt">Security context.</param>
        /// <param name="partitionId">partition guid string</param>
        /// <returns>Knowledge library array object</returns>
        public KnowledgeLibrary.KnowledgeLibrary[] FindKnowledgeLibrariesByPartitionId(SecurityContext secCtxt, string partitionId)
        {
            // DC DOES NOT SUPPORT PARTITIONS
            var arList = Service.GetAllKnowledgeLibraries();
            return Conversion.ServerToClient_KnowledgeLibrary(arList);
        }

        /// <summary>
        /// Gets all knowledge libraries associated with the provider. 
        /// </summary>
        /// <param name="secCtxt"></param>
        /// <returns>Collection of knowledge library objects</returns>
        public KnowledgeLibrary.KnowledgeLibrary[] GetAllKnowledgeLibraries(SecurityContext secCtxt)
        {
            var arList = Service.GetAllKnowledgeLibraries();
            return Conversion.ServerToClient_KnowledgeLibrary(arList);
        }

        /// <summary>
        /// Gets all library partitions associated with the provider.
        /// </summary>
        /// <param name="secCtxt"></param>
        /// <returns></returns>
        public LibraryPartition[] GetAllLibraryPartitions(SecurityContext secCtxt)
        {
            // Builds a new one-element array on each call, so callers can change the array, but
            // the partition object in it is shared.
            var lp = new LibraryPartition[1];
            lp[0] = DCPartition;
            return lp;
        }

        /// <summary>
        /// analyzes database
        /// </summary>
        /// <param name="secCtxt">Security context.</param>
        /// <param name="libraryName">Library name</param>
        public void AnalyzeDatabase(SecurityContext secCtxt, string libraryName)
        {
            // Runs the analyze under a principal built from the current principal's token and the
            // library name, so the service acts on that library's database; disposing it at the
            // end of the block ends that scope. Factory must have run first, or CurrentPrincipal
            // may be null here.
            using (Connectivity.Core.Security.SystemPrincipal.Assign(Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal.Token, libraryName))
            {
                Service.AnalyzeDatabase();
            }
        }

        /// <summary>
        /// vacuums database.
        /// </summary>
        /// <param name="secCtxt">Security context.</param>
        /// <param name="libraryName">Library name.</param>
        public void VacuumDatabase(SecurityContext secCtxt, string libraryName)
        {
            // Scoped to the named library in the same way as AnalyzeDatabase.
            using (Connectivity.Core.Security.SystemPrincipal.Assign(Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal.Token, libraryName))
            {
                Service.VacuumDatabase();
            }
        }

        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetInternalOption(string key, string value)
        {
            // Takes no security context and does not scope to a library; the option goes straight
            // to a new service instance.
            return Service.SetInternalOption(key, value);
        }

        /// <param name="libraryName"></param>
        public void MigrateKnowledgeLibrary(SecurityContext secCtxt, string libraryName)
        {
            // Scoped to the named library in the same way as AnalyzeDatabase.
            using (Connectivity.Core.Security.SystemPrincipal.Assign(Connectivity.Core.Security.SystemPrincipal.CurrentPrincipal.Token, libraryName))
            {
                Service.MigrateKnowledgeLibrary();
            }
        }

        #endregion
    }
}
