/*
 * Installs the help documentation from a single MSI with the installer's default settings,
 * reporting failure only when the package file is missing.
 */
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace PatchProgram
{
    public class DocumentationClient : CoreComponent
    {
        public string internalname = "V1Documentation";
        public string homeDIR = string.Empty;

        public bool GenerateClientXML()
        {
            // Writes the selection flags under iManager/ClientComponent as an element named
            // V1Documentation, the same name LoadFromXML reads.
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }

        public XmlNode GenerateServerXML(XmlNode node)
        {
            return node;
        }

        public bool InstallMe()
        {
            Application.DoEvents();

            //only proceed if this item has been selected and it is available
            if (!selected)
            {
                return true;
            }
            if (!available)
            {
                return true;
            }

            string msi_name = installation + @"\Documentation\V1Documentation.msi";
            if (!File.Exists(msi_name))
            {
                AddProgressMessage("Unable to find " + msi_name);
                Application.DoEvents();
                installed = false;
                return false;
            }

            AddProgressMessage("About to install " + msi_name);
            // homeDIR is recorded but not passed to the installer, which runs with its defaults.
            homeDIR = clienthomeDIR + @"\V1Documentation\";
            // Success is assumed once this call returns: installed becomes true with no check of
            // the installed-applications list.
            InstallSilentlyToDefaults(msi_name);

            Application.DoEvents();
            AddProgressMessage("JALVERIA help documentation installation process complete");
            Application.DoEvents();
            installed = true;
            return true;
        }

        public void LoadFromXML()
        {
            LoadFromXML(internalname);
        }

    }
}
