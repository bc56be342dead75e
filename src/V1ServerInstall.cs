/*
 * Describes one named server install and finds its Windows services. GetData reads the install's
 * service names from the subkeys of a manifest registry key and looks each one up in WMI's
 * Win32_Service class. It keeps the services it finds, together with their executable's file
 * version. Services is empty until GetData runs and is rebuilt on each call, and FindService
 * searches only what the last call found.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;

namespace PatchProgram
{
    public class V1ServerInstall
    {

        public string Name { get { return m_name; } set { m_name = value; } }

        public List<ServiceInfo> Services { get { return m_services; } set { m_services = value; } }

        private string m_name = "";
        private List<ServiceInfo> m_services = new List<ServiceInfo>();

        /// <summary>
        /// Only stores the name; no lookup happens until GetData.
        /// </summary>
        public V1ServerInstall(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// This function returns a list of entries from the manifests
        /// </summary>
        /// <param name="section">The manifest section, Eg. Services</param>
        /// <param name="name">The actual entry name Eg. "IncontrolWebServices"</param>
        /// <param name="entries">The entries in the manifest. You probably want to use entry[0]</param>
        /// <returns>Returns false if there was a failure to query the Registry</returns>
        public static bool V1ManifestGetEntries(string section, string name, out List<string> entries)
        {
            // entries is non-null on every return, including failure.
            entries = new List<string>();
            // For example, section "Services" with name "DbCheck" reads the subkeys of
            // ...\Manifest\Services\DbCheck, and each subkey name is taken as one service name.
            string regPath = string.Format(@"SOFTWARE\WOW6432Node\JALVERIA Limited\Manifest\{0}\{1}", section, name);

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key != null)
                    {
                        foreach (string keyName in key.GetSubKeyNames())
                        {
                            entries.Add(keyName);
                        }
                    }
                }
                // A missing key still returns true with an empty list; false comes back only when
                // opening or enumerating throws.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public ServiceInfo FindService(string name)
        {
            foreach (ServiceInfo si in m_services)
            {
                // The comparison ignores case under the current culture; the first match wins, and
                // null means no match.
                if (si.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)) return si;
            }
            return null;
        }


        public void GetData()
        {
            // Cleared first so that repeated calls do not duplicate entries.
            m_services.Clear();
            List<string> services;
            // The bool result is not checked; a failure leaves the list empty, so the install ends
            // up with no services.
            V1ManifestGetEntries("Services", m_name, out services);
            foreach (string service in services)
            {
                ServiceInfo si = GetService(service);
                if (si != null)
                {
                    m_services.Add(si);
                    // Services that WMI does not find are skipped, and FileVersion stays empty
                    // when no file information is returned.
                    System.Diagnostics.FileVersionInfo fi = CommonFunctions.GetFileInformation(si.ExecutablePath);
                    if (fi != null) si.FileVersion = fi.FileVersion;
                }
            }
        }



        public ServiceInfo GetService(string servicename)
        {
            int i = 0;
            ServiceInfo serviceinfo = null;

            try
            {
                // Backslashes are doubled and single quotes escaped so the name fits inside the
                // quoted WQL string; a null name becomes empty.
                string escapedName = (servicename ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                SelectQuery selQuery = new SelectQuery(String.Format("select name, displayname, description, startname, startmode, state, status, processid, pathname from Win32_Service where name = '{0}'", escapedName));
                using (ManagementObjectSearcher searchObject = new ManagementObjectSearcher(selQuery))
                {
                    using (ManagementObjectCollection queryCollection = searchObject.Get())
                    foreach (ManagementObject thisObject in queryCollection)
                    {
                        // The first object returned builds the result and returns at once, so
                        // later matches are never read; Name comes from the argument, not from
                        // WMI.
                        if (i == 0)
                        {
                            serviceinfo = new ServiceInfo();
                            serviceinfo.Name = servicename;
                            serviceinfo.DisplayName = (string)thisObject["DisplayName"];
                            serviceinfo.LogOnAs = (string)thisObject["StartName"];
                            serviceinfo.State = (string)thisObject["State"];
                            serviceinfo.StartupType = (string)thisObject["StartMode"];
                            serviceinfo.ExecutablePath = (string)thisObject["PathName"];
                            serviceinfo.Description = (string)thisObject["Description"];
                            return serviceinfo;
                        }
                        i++;
                    }
                }
                return null;
            }
            catch
            {
                // Any WMI failure reads the same as "service not installed".
                return null;
            }
        }



    }

}
