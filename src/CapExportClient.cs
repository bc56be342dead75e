/*
 * Installs a client package from the Clients folder under the installation path when the component
 * is selected and available. It is treated as installed only if its display name appears in the
 * refreshed installed-applications list. There is no skip for an existing installation, so a
 * selected and available component always reaches InstallClient. GenerateClientXML uses
 * internalname as its element name.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

using System.ServiceProcess;

namespace PatchProgram
{
    public class CapExportClient : CoreComponent
    {

        public bool GenerateClientXML()
        {
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }

        public XmlNode GenerateServerXML(XmlNode node)
        {
            // Returns the node unchanged, so this component adds nothing to the server section.
            return node;
        }

        public bool InstallMe()
        {
            Application.DoEvents();


            if (!selected) return true;
            if (!available) return true;

            string strsource = installation + @"\Clients\DbCapture Export\DbCapExport.msi";
            homeDIR = clienthomeDIR + @"\DbCapture Export" + @"\";

            InstallClient(strsource, homeDIR, internalname);

            installedapps = DisplayInstalledApplications();

            if (installedapps.Contains("DbCapture Export"))
            {
                AddProgressMessage("DbCapture Export installed successfully to " + homeDIR + " by " + Environment.UserDomainName + @"\" + Environment.UserName);
                Application.DoEvents();

                installed = true;

                return true;
            }
            else
            {
                AddProgressMessage("DbCapture Export failed to install successfully to " + homeDIR);
                Application.DoEvents();

                installed = false;

                return false;
            }


        }


        public void LoadFromXML()
        {
            LoadFromXML("CaptureExportClient");
        }


        public string homeDIR = string.Empty;

        /// <summary>
        /// Matches the literal passed to LoadFromXML, and both must change together for saved
        /// settings to load back.
        /// </summary>
        public string internalname = "CaptureExportClient";

    }
}
