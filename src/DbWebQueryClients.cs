/*
 * Installs three viewer clients from MSI packages in the installation's WebQuery folder, skipping
 * any whose product name already appears in the installed-applications list. Each missing client
 * is installed through InstallClient and then confirmed by reading that list again, so success is
 * judged by the list rather than by the installer call. installed and the return value are true
 * only when all three clients end up present. GenerateClientXML records the selection flags under
 * iManager/ClientComponent using internalname, and LoadFromXML reads back with the same name.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Linq;
using System.Xml.Linq;

namespace PatchProgram
{
    public class DbWebQueryClients : CoreComponent
    {
        public string internalname = "DbWebQueryClients";
        /// <summary>
        /// Passed to InstallClient as the target folder and shown in messages; it stays empty
        /// unless set from outside this class.
        /// </summary>
        public string homeDIR = string.Empty;

        public bool GenerateClientXML()
        {
            // Adds an element named after internalname with Selected, Available and Installed
            // children; it throws if iManager or ClientComponent is missing from updatedoc.
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }

        /// <summary>
        /// Returns the node unchanged, adding nothing for this client.
        /// </summary>
        public XmlNode GenerateServerXML(XmlNode node)
        {
            return node;
        }


        public bool InstallMe()
        {
            // One flag per client, set true once that client is known to be present, either
            // beforehand or after a confirmed install.
            bool dbwqvclientinstalled = false;
            bool dbwqvpdfclientinstalled = false;
            bool dbtextvclientinstalled = false;
            string DbWebQViewerMSI = string.Empty;
            string DbWebQPDFViewerMSI = string.Empty;
            string DbTextViewMSI = string.Empty;
            
            // Lets the form process pending messages so progress text appears while the long
            // installs run.
            Application.DoEvents();
            
            //only proceed if this item has been selected and it is available
            if( !selected ){ 
                return true;
            }
            if( !available ){ 
                return true;
            }

            DbWebQViewerMSI = installation + @"\DbArchive\WebQuery\htdocs\DbWebQViewer.msi";
            DbWebQPDFViewerMSI = installation + @"\DbArchive\WebQuery\htdocs\DbWebQPDFViewer.msi";
            DbTextViewMSI = installation + @"\DbArchive\WebQuery\htdocs\DbTextVw.msi";

            // Refreshed after every install attempt, so each later check sees the current machine
            // state.
            installedapps = DisplayInstalledApplications();

            const string dbWebQViewerClientProdName = "DbWebQViewer";
            const string dbWebQPDFViewerClientProdName = "DbWebQPDFViewer";
            const string dbTextViewerClientProdName = "DbTextVw";

            //Look to see if it's already installed - if so then no need to do anything
            if (!CoreComponents.forceclientinstall && installedapps.Contains(dbWebQViewerClientProdName))
            {
                AddProgressMessage(dbWebQViewerClientProdName+" already installed on this machine");
                dbwqvclientinstalled = true;
            }
            if (!CoreComponents.forceclientinstall && installedapps.Contains(dbWebQPDFViewerClientProdName))
            {
                AddProgressMessage(dbWebQPDFViewerClientProdName + " already installed on this machine");
                dbwqvpdfclientinstalled = true;
            }
            if (!CoreComponents.forceclientinstall && installedapps.Contains(dbTextViewerClientProdName))
            {
                AddProgressMessage(dbTextViewerClientProdName + " already installed on this machine");
                dbtextvclientinstalled = true;
            }
            // Example: if only DbTextVw is missing, the first two flags are true here and only the
            // third install block below runs.
            if (dbwqvclientinstalled && dbwqvpdfclientinstalled && dbtextvclientinstalled)
            {
                AddProgressMessage("All DbWebQuery clients have already been installed on this machine");
                Application.DoEvents();
                installed = true;
                return true;
            }

            if( !dbwqvclientinstalled ){
                // A missing MSI leaves its flag false, so the method still reports failure at the
                // end, after trying the other clients.
                if( !File.Exists(DbWebQViewerMSI) ){
                    AddProgressMessage("Unable to find " + DbWebQViewerMSI);
                }else{
                    InstallClient(DbWebQViewerMSI, homeDIR, dbWebQViewerClientProdName);
                    //Check if the viewer has been installed
                    installedapps = DisplayInstalledApplications();
                    if (!installedapps.Contains(dbWebQViewerClientProdName))
                    {
                        AddProgressMessage(dbWebQViewerClientProdName + " failed to install successfully to " + homeDIR);
                    }
                    else
                    {
                        dbwqvclientinstalled = true;
                    }
                }
            }
            if( !dbwqvpdfclientinstalled ){
                if (!File.Exists(DbWebQPDFViewerMSI))
                {
                    AddProgressMessage("Unable to find " + DbWebQPDFViewerMSI);
                }else{
                    InstallClient(DbWebQPDFViewerMSI, homeDIR, dbWebQPDFViewerClientProdName);
                    //Check if the PDF viewer has been installed
                    installedapps = DisplayInstalledApplications();
                    if (!installedapps.Contains(dbWebQPDFViewerClientProdName))
                    {
                        AddProgressMessage(dbWebQPDFViewerClientProdName + " failed to install successfully to " + homeDIR);
                    }else{
                        dbwqvpdfclientinstalled = true;
                    }
                }
            }
            if( !dbtextvclientinstalled ){
                if (!File.Exists(DbTextViewMSI))
                {
                    AddProgressMessage("Unable to find " + DbTextViewMSI);
                }else{
                    InstallClient(DbTextViewMSI, homeDIR, dbTextViewerClientProdName);
                    //Check if the text viewer has been installed
                    installedapps = DisplayInstalledApplications();
                    if (!installedapps.Contains(dbTextViewerClientProdName))
                    {
                        AddProgressMessage(dbTextViewerClientProdName + " failed to install successfully to " + homeDIR);
                    }else{
                        dbtextvclientinstalled = true;
                    }
                }
            }

            // A single false flag makes the whole component count as not installed, even when the
            // other two succeeded.
            if (!dbwqvclientinstalled || !dbwqvpdfclientinstalled || !dbtextvclientinstalled)
            {
                AddProgressMessage("One or more DbWebQuery clients failed to install");
                Application.DoEvents();
                installed = false;
                return false;
            }else{
                AddProgressMessage("DbWebQuery clients installed successfully to " + homeDIR + " by " + Environment.UserDomainName + "\\" + Environment.UserName);
                Application.DoEvents();
                installed = true;
                return true;
            }
        }

        public void LoadFromXML()
        {
            LoadFromXML("DbWebQueryClients");
        }

    }
}
