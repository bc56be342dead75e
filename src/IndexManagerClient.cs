/*
 * Installs the Index Manager client from its MSI and records its Selected, Available and Installed
 * flags under ClientComponent in updatedoc. InstallMe returns early when the client is not
 * selected or not available. It treats an existing "DbArchive Index Manager" entry in
 * DisplayInstalledApplications as already installed, unless CoreComponents.forceclientinstall is
 * set. Otherwise it calls InstallClient and checks the list again to decide success.
 */
using System;
using System.Xml;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

namespace PatchProgram
{
    public class IndexManagerClient : CoreComponent
    {
        public string homeDIR = string.Empty;
        /// <summary>
        /// Names the element written under ClientComponent and is passed to InstallClient.
        /// LoadFromXML uses the literal "IndexManager", which matches the default.
        /// </summary>
        public string internalname = "IndexManager"; 
        public bool GenerateClientXML()
        {
            updatedoc.Element("iManager").Element("ClientComponent")
            .Add
                (
                    new XElement(internalname,
                        new XElement("Selected", selected),
                        new XElement("Available", available),
                        new XElement("Installed", installed)
                    )
                );
            return true;
        }

        /// <summary>
        /// Adds nothing to the node and returns it unchanged.
        /// </summary>
        public XmlNode GenerateServerXML(XmlNode node)
        {
            return node;
        }

        public bool InstallMe()
        {
            Application.DoEvents();

            if (!selected)
            {
                return true;
            }

            if (!available)
            {
                return true;
            }

            string mainapp = String.Empty;

            // Refreshed before the check, so the decision uses the applications installed at this
            // moment.
            installedapps = DisplayInstalledApplications();

            if (!CoreComponents.forceclientinstall && installedapps.Contains("DbArchive Index Manager"))
            {
                CoreComponent.AddProgressMessage("DbArchive Index Manager already installed on this machine");
                Application.DoEvents();
                installed = true;
                return true;
            }

            // Package path under the installation root, and a target folder under clienthomeDIR
            // that ends with a backslash.
            mainapp = CoreComponent.installation + @"\Clients\DbArchive Index Manager\DbArchiveIndexManager.msi";
            homeDIR = CoreComponent.clienthomeDIR + "\\DbArchive Index Manager\\";

                // The return value of InstallClient is not used. Success is judged only from the
                // refreshed installed-applications list below.
                InstallClient(mainapp, homeDIR, internalname);

                installedapps = DisplayInstalledApplications();

                if (installedapps.Contains("DbArchive Index Manager"))
                {
                    CoreComponent.AddProgressMessage("DbArchive Index Manager installed successfully to " + homeDIR +
                                                     " by " + Environment.UserDomainName + "\\" + Environment.UserName);
                    Application.DoEvents();
                    installed = true;
                    return true;
                }

                CoreComponent.AddProgressMessage("DbArchive Index Manager failed to install successfully to " + homeDIR);
                Application.DoEvents();
                // A missing entry after the install sets installed to false and returns false,
                // with no retry.
                installed = false;
                return false;
        }

        public void LoadFromXML()
        {
            LoadFromXML("IndexManager");         

        }

    }
}
