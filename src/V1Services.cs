/*
 * Groups fourteen fixed server installs and tells which Windows service, if any, lies behind a
 * component name. GetServiceData must run first: it calls GetData on each install. Until then
 * every Services list is empty, so ComponentExists returns null and ServerInstallsDetected returns
 * 0. ComponentExists maps most names to the first service of a single install. The cache-clean and
 * DbCheck names instead search a shared install for a service of the same name.
 */
using System;

namespace PatchProgram
{
    public class V1Services
    {

        /// <summary>
        /// Returns null for a null or empty name, an unknown name, or a known name whose install
        /// found no service.
        /// </summary>
        public ServiceInfo ComponentExists(string compName)
        {
            if (string.IsNullOrEmpty(compName)) return null;

            // Names compare ordinally ignoring case, so "DBCAPTURE" matches and returns the first
            // service of the DbCSCaptureServer install.
            if (compName.Equals("DbCapture", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbcscaptureserver.Services.Count > 0) return m_dbcscaptureserver.Services[0];
            }
            else if (compName.Equals("DbCapComms", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbcapcommsservers.Services.Count > 0) return m_dbcapcommsservers.Services[0];
            }
            else if (compName.Equals("DbCapOCRServer", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbcapocrserver.Services.Count > 0) return m_dbcapocrserver.Services[0];
            }
            else if (compName.Equals("DbArchive", StringComparison.OrdinalIgnoreCase))
            {
                // DbArchive maps to the install named "dbcsarchiveserver"; that name is only used
                // in the registry path, where key names ignore case.
                if (m_dbcsarchiveservers.Services.Count > 0) return m_dbcsarchiveservers.Services[0];
            }
            else if (compName.Equals("DbLogin", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbloginserver.Services.Count > 0) return m_dbloginserver.Services[0];
            }
            else if (compName.Equals("DbAudit", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbauditserver.Services.Count > 0) return m_dbauditserver.Services[0];
            }
            else if (compName.Equals("DbArchiveCacheClean", StringComparison.OrdinalIgnoreCase))
            {
                // Both cache-clean names share the CacheClean install, so the service is chosen by
                // name, ignoring case as service names do.
                foreach (ServiceInfo si in m_cachecleaners.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase)) return si;
                }


            }
            else if (compName.Equals("DbWebQCacheClean", StringComparison.OrdinalIgnoreCase))
            {
                // "DbWebQCacheClean" returns only a CacheClean service with exactly that name,
                // ignoring case, and null when the install holds other services but not this one.
                foreach (ServiceInfo si in m_cachecleaners.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase)) return si;
                }

            }
            else if (compName.Equals("DbCapturePDFFileWatcher", StringComparison.OrdinalIgnoreCase))
            {

                // These five names all share the DbCheck install. Each picks its own service by
                // name, ignoring case.
                foreach (ServiceInfo si in m_dbchecks.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase))
                        return si;
                }

            }
            else if (compName.Equals("DbCaptureQueueManagement", StringComparison.OrdinalIgnoreCase))
            {
                // Like the other DbCheck names, this skips any DbCheck service with a different
                // name rather than taking the first one.
                foreach (ServiceInfo si in m_dbchecks.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase))
                        return si;
                }

            }
            else if (compName.Equals("EDDOUTBOUNDMANAGEMENT", StringComparison.OrdinalIgnoreCase))
            {
                foreach (ServiceInfo si in m_dbchecks.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase))
                        return si;
                }

            }
            else if (compName.Equals("EDMIMPORT", StringComparison.OrdinalIgnoreCase))
            {
                foreach (ServiceInfo si in m_dbchecks.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase))
                        return si;
                }

            }
            else if (compName.Equals("EDMPRINTMANAGEMENT", StringComparison.OrdinalIgnoreCase))
            {
                foreach (ServiceInfo si in m_dbchecks.Services)
                {
                    if (string.Equals(si.Name, compName, StringComparison.OrdinalIgnoreCase))
                        return si;
                }

            }
            else if (compName.Equals("DbaDepServer", StringComparison.OrdinalIgnoreCase))
            {
                // DbaDepServer reads the install named "DbADepServer".
                if (m_dbadepserver.Services.Count > 0) return m_dbadepserver.Services[0];
            }
            else if (compName.Equals("DbArchiveFTS", StringComparison.OrdinalIgnoreCase))
            {
                // DbArchiveFTS maps to the install named "DbFTSIServer".
                if (m_dbftsserver.Services.Count > 0) return m_dbftsserver.Services[0];
            }
            else if (compName.Equals("DbFax", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbcsfaxservers.Services.Count > 0) return m_dbcsfaxservers.Services[0];
            }
            else if (compName.Equals("DbFaxScheduler", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbfaxscheduler.Services.Count > 0) return m_dbfaxscheduler.Services[0];
            }
            else if (compName.Equals("DbAuthorise", StringComparison.OrdinalIgnoreCase))
            {
                if (m_dbcsauthservers.Services.Count > 0) return m_dbcsauthservers.Services[0];
            }
            // Also reached when a name-searched install has services but none with the requested
            // name.
            return null;
        }

        /// <summary>
        /// GetServiceData works on the backing fields, so an install assigned through a setter is
        /// the one it refreshes.
        /// </summary>
        public V1ServerInstall CacheCleaners { get { return m_cachecleaners; } set { m_cachecleaners = value; } }
        public V1ServerInstall DbLoginServer { get { return m_dbloginserver; } set { m_dbloginserver = value; } }
        public V1ServerInstall DbcsArchiveServers { get { return m_dbcsarchiveservers; } set { m_dbcsarchiveservers = value; } }
        public V1ServerInstall DbcsAuthServers { get { return m_dbcsauthservers; } set { m_dbcsauthservers = value; } }
        public V1ServerInstall DbcsFaxServers { get { return m_dbcsfaxservers; } set { m_dbcsfaxservers = value; } }
        public V1ServerInstall DbFaxScheduler { get { return m_dbfaxscheduler; } set { m_dbfaxscheduler = value; } }
        public V1ServerInstall DbcsCaptureServer { get { return m_dbcscaptureserver; } set { m_dbcscaptureserver = value; } }
        public V1ServerInstall DbcsCaptureServerExport { get { return m_dbcscaptureserverexport; } set { m_dbcscaptureserverexport = value; } }
        public V1ServerInstall DbCapOCRServer { get { return m_dbcapocrserver; } set { m_dbcapocrserver = value; } }
        public V1ServerInstall DbCapCommsServers { get { return m_dbcapcommsservers; } set { m_dbcapcommsservers = value; } }
        public V1ServerInstall DbaDepServer { get { return m_dbadepserver; } set { m_dbadepserver = value; } }
        public V1ServerInstall DbFTSServer { get { return m_dbftsserver; } set { m_dbftsserver = value; } }
        public V1ServerInstall DbChecks { get { return m_dbchecks; } set { m_dbchecks = value; } }

        /// <summary>
        /// Each install is created with its manifest name set and an empty service list until
        /// GetServiceData runs.
        /// </summary>
        private V1ServerInstall m_dbloginserver = new V1ServerInstall("DbLoginServer");
        /// <summary>
        /// The DbAudit install has no public property; it is reached through ComponentExists and
        /// the count.
        /// </summary>
        private V1ServerInstall m_dbauditserver = new V1ServerInstall("DbAuditServer");
        private V1ServerInstall m_dbcsarchiveservers = new V1ServerInstall("dbcsarchiveserver");
        private V1ServerInstall m_dbcsauthservers = new V1ServerInstall("DbCSAuthServer");
        private V1ServerInstall m_dbcsfaxservers = new V1ServerInstall("DbCSFaxServer");
        private V1ServerInstall m_dbfaxscheduler = new V1ServerInstall("DbFaxScheduler");
        private V1ServerInstall m_dbcscaptureserver = new V1ServerInstall("DbCSCaptureServer");
        private V1ServerInstall m_dbcscaptureserverexport = new V1ServerInstall("DbCSCaptureServerExport");
        private V1ServerInstall m_dbcapocrserver = new V1ServerInstall("DbCapOCRServer");
        private V1ServerInstall m_dbcapcommsservers = new V1ServerInstall("DbCapComms");
        private V1ServerInstall m_dbadepserver = new V1ServerInstall("DbADepServer");
        private V1ServerInstall m_dbftsserver = new V1ServerInstall("DbFTSIServer");
        private V1ServerInstall m_dbchecks = new V1ServerInstall("DbCheck");
        private V1ServerInstall m_cachecleaners = new V1ServerInstall("CacheClean");



        /// <summary>
        /// Calls GetData on all fourteen installs in order, each doing one registry read and one
        /// WMI query per listed service; each call replaces that install's list.
        /// </summary>
        public void GetServiceData()
        {
            m_dbloginserver.GetData();
            m_dbauditserver.GetData();
            m_dbcsarchiveservers.GetData();
            m_dbcsauthservers.GetData();
            m_dbcsfaxservers.GetData();
            m_dbfaxscheduler.GetData();
            m_dbcscaptureserver.GetData();
            m_dbcscaptureserverexport.GetData();
            m_dbcapocrserver.GetData();
            m_dbcapcommsservers.GetData();
            m_dbadepserver.GetData();
            m_dbftsserver.GetData();
            m_dbchecks.GetData();
            m_cachecleaners.GetData();
        }

        /// <summary>
        /// Identify the number of JALVERIA services installed
        /// </summary>
        /// <returns> Returns JALVERIA installed services</returns>
        public int ServerInstallsDetected()
        {
            // Counts installs, not services: an install with three services adds 1, so the result
            // ranges from 0 to 14.
            int components = 0;
            if (m_dbloginserver.Services.Count > 0) components++;
            if (m_dbauditserver.Services.Count > 0) components++;
            if (m_dbcsarchiveservers.Services.Count > 0) components++;
            if (m_dbcsauthservers.Services.Count > 0) components++;
            if (m_dbcsfaxservers.Services.Count > 0) components++;
            if (m_dbfaxscheduler.Services.Count > 0) components++;
            if (m_dbcscaptureserver.Services.Count > 0) components++;
            if (m_dbcscaptureserverexport.Services.Count > 0) components++;
            if (m_dbcapocrserver.Services.Count > 0) components++;
            if (m_dbcapcommsservers.Services.Count > 0) components++;
            if (m_dbadepserver.Services.Count > 0) components++;
            if (m_dbftsserver.Services.Count > 0) components++;
            if (m_dbchecks.Services.Count > 0) components++;
            if (m_cachecleaners.Services.Count > 0) components++;
            return components;
        }
    }
}
