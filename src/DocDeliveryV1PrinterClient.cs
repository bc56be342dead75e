/*
 * Installs a printer driver package chosen by whether the OS is 64-bit and whether the machine is
 * a terminal server. Both facts come from v1OSQuery and pick one of four MSI files; the same pair
 * selects the text MissingMsiErrorString returns when that file is absent. installed is set true
 * once InstallPrinterDriver returns, without checking the installed-applications list.
 */
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace PatchProgram
{
    public class DocDeliveryV1PrinterClient : CoreComponent
    {
        public string internalname = "DocDeliveryV1PrinterClient";
        public string homeDIR = string.Empty;

        public bool GenerateClientXML()
        {
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }

        public XmlNode GenerateServerXML(XmlNode node)
        {
            return node;
        }

        /// <summary>
        /// The four branches cover every flag pair, so a message is always returned; for example
        /// 64-bit with busets false gives the 64bit workstation text.
        /// </summary>
        private string MissingMsiErrorString( bool buse64bit, bool busets ){
            string emsg;
            if( buse64bit && busets ){
                emsg = "Currently no installation available for 64bit terminal server configuration";
            }else if( !buse64bit && busets ){
                emsg = "Currently no installation available for 32bit terminal server configuration";
            }else if( buse64bit && !busets ){
                emsg = "Currently no installation available for 64bit workstation configuration";
            }else{
                emsg = "Currently no installation available for 32bit workstation configuration";
            }
            return emsg;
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

            //first check to determine whether we are on a 32 or 64 bit machine
            bool bis64bit = false;
            bool bisTS = false;
            bool bInstallTS = false;

            // The terminal-server answer in bInstallTS is used only when the query returns a
            // positive value; otherwise bisTS stays false and a workstation package is chosen.
            int tsQueryResult = v1OSQuery.PDRVSelectIsTS(ref bInstallTS);
            if (tsQueryResult > 0)
            {
                bisTS = bInstallTS;
            }
    
            bis64bit = v1OSQuery.Is64BitOSFromX86CompiledApp();
            string msi_name = "";
            // Every combination has a branch, so msi_name is never left empty; for example a
            // 32-bit terminal server selects V1DocDelivery.TS-32.msi.
            if (bis64bit && bisTS)
            {
                msi_name = installation + @"\Clients\PrinterDriver\V1DocDelivery.TS-64.msi";
            }
            else if (bis64bit && !bisTS)
            {
                msi_name = installation + @"\Clients\PrinterDriver\V1DocDelivery.XP-64.msi";
            }
            else if (!bis64bit && !bisTS)
            {
                msi_name = installation + @"\Clients\PrinterDriver\V1DocDelivery.XP-32.msi";
            }
            else if (!bis64bit && bisTS)
            {
                msi_name = installation + @"\Clients\PrinterDriver\V1DocDelivery.TS-32.msi";
            }

            AddProgressMessage("About to install " + msi_name);
            if (!File.Exists(msi_name))
            {
                AddProgressMessage("Unable to find " + msi_name);
                AddProgressMessage(MissingMsiErrorString(bis64bit, bisTS));
                Application.DoEvents();
                installed = false;
                return false;
            }
            // homeDIR is recorded for this component but is not passed to InstallPrinterDriver.
            homeDIR = clienthomeDIR + @"\DocDeliveryV1Printer\";
            InstallPrinterDriver(msi_name);

            Application.DoEvents();
            AddProgressMessage("Document Delivery JALVERIA printer installation process complete");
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
