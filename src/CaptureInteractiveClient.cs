/*
 * Installs the interactive capture client package, then checks the installed-applications list to
 * decide whether the install worked. An existing installation counts as success and skips the
 * package, unless CoreComponents.forceclientinstall is set. GenerateClientXML writes the selected,
 * available and installed flags under the element name held in internalname, which LoadFromXML
 * also passes as a literal. GenerateServerXML leaves the server node as it is.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

using System.ServiceProcess;

namespace PatchProgram
{
    public class CaptureInteractiveClient : CoreComponent
    {

        /// <summary>
        /// Writes the Selected, Available and Installed state under ClientComponent.
        /// </summary>
        public bool GenerateClientXML()
        {
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }

        public XmlNode GenerateServerXML(XmlNode node)
        {
            #region General Mapping

            return node;

            #endregion

        }

        public bool InstallMe()
        {
            Application.DoEvents();


            if (!selected) return true;
            if (!available) return true;

            string strsource=string.Empty;

            installedapps = DisplayInstalledApplications();

            // Example: with forceclientinstall false and the client listed, the method returns
            // true without running the installer; with it true, the package is installed again.
            if (!CoreComponents.forceclientinstall && installedapps.Contains("DbCapture Client"))
            {
                AddProgressMessage("DbCapture Client already installed on this machine");
                Application.DoEvents();

                installed = true;

                return true;
   
            }

            homeDIR = clienthomeDIR + @"\DbCapture Client" + @"\";

            strsource = installation + @"\Clients\DbCapture Client\DbCapture.msi";
     
            InstallClient(strsource, homeDIR, internalname);

           // The list is read again after InstallClient, so the check sees the result of this run
           // and not the earlier snapshot.
           installedapps = DisplayInstalledApplications();

           if (installedapps.Contains("DbCapture Client"))
           {
               AddProgressMessage("DbCapture Client installed successfully to " + homeDIR + " by " + Environment.UserDomainName + @"\" + Environment.UserName);
               Application.DoEvents();

               installed = true;

               return true;
           }
           else
           {
               AddProgressMessage("DbCapture Client failed to install successfully to " + homeDIR);
               Application.DoEvents();

               installed = false;

               return false;
           }
 
        }


        public void LoadFromXML()
        {
            LoadFromXML("DbCaptureInteractiveClient");
        }


        public string homeDIR = string.Empty;

        public string internalname = "DbCaptureInteractiveClient";

    }
}
