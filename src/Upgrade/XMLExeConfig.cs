/*
 * Sets and removes add elements under /configuration/appSettings of an XmlDocument the caller
 * holds; nothing is loaded or saved here, so the caller must write the document out afterwards.
 * Both public methods find their element through FindSetting, which matches the key attribute
 * exactly and case-sensitively and returns the first match in document order.
 */
using System.Xml;

namespace PatchProgram.Upgrade
{
    /// <summary>
    /// Edits the appSettings of a .NET configuration file:
    /// &lt;configuration&gt;&lt;appSettings&gt;&lt;add key="" value=""/&gt;.
    /// </summary>
    public static class XMLExeConfig
    {
        /// <summary>
        /// Sets the value of the setting, adding it (and appSettings) when absent.
        /// </summary>
        public static void XMLSaveConfigProperty(XmlDocument doc, string name, string value)
        {
            XmlElement setting = FindSetting(doc, name);
            if (setting == null)
            {
                // The lookup takes the first child element named appSettings of the root element,
                // whatever the root itself is named.
                XmlElement appSettings = doc.DocumentElement["appSettings"];
                if (appSettings == null)
                    appSettings = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("appSettings"));

                // A new setting goes last in that appSettings element.
                setting = (XmlElement)appSettings.AppendChild(doc.CreateElement("add"));
                setting.SetAttribute("key", name);
            }
            // Runs for found and new settings alike, so an existing setting keeps its key text and
            // its place.
            setting.SetAttribute("value", value);
        }

        public static void XMLDeleteConfigProperty(XmlDocument doc, string name)
        {
            XmlElement setting = FindSetting(doc, name);
            // Only the first element with this key is removed; any later duplicate stays.
            if (setting != null) setting.ParentNode.RemoveChild(setting);
        }

        private static XmlElement FindSetting(XmlDocument doc, string name)
        {
            foreach (XmlElement setting in doc.SelectNodes("/configuration/appSettings/add"))
            {
                if (setting.GetAttribute("key") == name) return setting;
            }
            return null;
        }
    }
}
