using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

namespace PatchProgram
{
    /// <summary>
    /// A server that the other components depend on but that this program does not install
    /// (DbArchive, DbLogin): only its HomeDirectory and the shared fields under its node of
    /// ServerComponent are kept.
    /// </summary>
    public class DbServerComponent : CoreComponent
    {
        public string homeDIR = string.Empty;

        public string nodename = string.Empty;

        public DbServerComponent(string node)
        {
            nodename = node;
        }

        public bool GenerateServerXML()
        {
            try
            {
                updatedoc.Element("iManager").Element("ServerComponent").Add(new XElement(nodename, new XElement("HomeDirectory", homeDIR)));
                GenerateXml("ServerComponent", nodename);
            }
            catch
            {
                MessageBox.Show("Unable to create <" + nodename + "> Node");
                return false;
            }
            return true;
        }

        public void LoadFromXML()
        {
            // Only the first node is read, as in the other components.
            string home = xmldoc.Descendants(nodename).Select(x => (string)x.Element("HomeDirectory")).FirstOrDefault();
            if (!string.IsNullOrEmpty(home)) homeDIR = home;

            LoadFromXML(nodename);
        }
    }
}
