/*
 * Installs a client package from the Clients folder under the installation path, but only when the
 * component is selected and available. Success is judged by whether the product's display name
 * then appears in the installed-applications list, and the result is kept in the inherited
 * installed flag. GenerateClientXML writes the three flags, and LoadFromXML reads them back, under
 * the element name held in internalname.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

using System.ServiceProcess;

namespace PatchProgram
{
    public class BlobTypeManagerClient : CoreComponent
    {

        public bool GenerateClientXML()
        {
            // Needs an iManager root with a ClientComponent child, or Element returns null and Add
            // throws; each call appends a new element, so calling it twice leaves duplicates.
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }


        public bool InstallMe()
        {
            Application.DoEvents();

            if (!selected) return true;
            if (!available) return true;

            string strsource=string.Empty;

           installedapps = DisplayInstalledApplications();

           homeDIR = clienthomeDIR + @"\BLOB Type Manager" + @"\";

            strsource = installation + @"\Clients\BLOBTypeManager\BLOBTypeManager.msi";
     
           InstallClient(strsource, homeDIR, internalname);

           // The list is read again after installing, and its contents alone decide success or
           // failure.
           installedapps = DisplayInstalledApplications();

           if (installedapps.Contains("BLOB Type Manager"))
           {
               AddProgressMessage("Blob Type Manager installed successfully to " + homeDIR + " by " + Environment.UserDomainName + @"\" + Environment.UserName);
               Application.DoEvents();

               installed = true;

               return true;
           }
           else
           {
               AddProgressMessage("Blob Type Manager failed to install successfully to " + homeDIR);
               Application.DoEvents();

               installed = false;

               return false;
           }
 
        }


        public void LoadFromXML()
        {
            LoadFromXML("BLOBTypeManager");
        }

        public string homeDIR = string.Empty;

        public string internalname = "BLOBTypeManager";

    }
}
