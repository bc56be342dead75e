/*
 * Plain data holder for one Windows service, filled from a WMI query and a file version lookup in
 * V1ServerInstall.
 */
namespace PatchProgram
{
    public class ServiceInfo
    {
        public string FileVersion { get { return m_fileversion; } set { m_fileversion = value; } }
        public string Description { get { return m_description; } set { m_description = value; } }
        public string ExecutablePath { get { return m_executablepath; } set { m_executablepath = value; } }

        public string Name { get { return m_name; } set { m_name = value; } }
        public string DisplayName { get { return m_displayname; } set { m_displayname = value; } }
        public string State { get { return m_state; } set { m_state = value; } }
        public string StartupType { get { return m_startuptype; } set { m_startuptype = value; } }
        public string Port { get { return m_port; } set { m_port = value; } }
        public string LogOnAs { get { return m_logonas; } set { m_logonas = value; } }

        /// <summary>
        /// Every backing field starts as an empty string, so a new instance returns no nulls;
        /// values assigned later, such as fields read from WMI, may be null.
        /// </summary>
        private string m_name = "";
        private string m_displayname = "";
        private string m_state = "";
        private string m_startuptype = "";
        private string m_port = "";
        private string m_logonas = "";
        private string m_executablepath = "";

        private string m_fileversion = "";
        private string m_description = "";

    }
}
