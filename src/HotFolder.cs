/*
 * Groups the settings of one HotFolder: profile and folder names, identification, the Dbli user,
 * password, tag and environment strings, and a list of HFTag defaults. Every string starts empty,
 * and no setter validates, so null can be assigned. DefaultTagValues hands out the live list, so
 * callers that add tags change this object directly. Its setter replaces the whole list, including
 * with null.
 */
using System.Collections.Generic;

namespace PatchProgram
{
    public class HotFolder
    {
        private List<HFTag> m_defaulttagvalues = new List<HFTag>();
        private string m_profilename = "";
        private string m_folder = "";
        private string m_dbliuser = "";
        private string m_dblipassword = "";
        private string m_dblitag = "";
        private string m_dblienvironment = "";
        private string m_identification = "";


        public string Identification
        {
            get { return m_identification; }
            set { m_identification = value; }
        }

        public string ProfileName
        {
            get { return m_profilename; }
            set { m_profilename = value; }
        }

        public string Folder
        {
            get { return m_folder; }
            set { m_folder = value; }
        }

        public string DbliUser
        {
            get { return m_dbliuser; }
            set { m_dbliuser = value; }
        }

        public string DbliPassword
        {
            get { return m_dblipassword; }
            set { m_dblipassword = value; }
        }

        public string DbliTag
        {
            get { return m_dblitag; }
            set { m_dblitag = value; }
        }

        public string DbliEnvironment
        {
            get { return m_dblienvironment; }
            set { m_dblienvironment = value; }
        }
        public List<HFTag> DefaultTagValues
        {
            get { return m_defaulttagvalues; }
            set { m_defaulttagvalues = value; }
        }
    }
}
