using System;
using System.IO;

namespace PatchProgram.Tests
{
    /// <summary>
    /// Test folders and hand-written upgrade manifests.
    /// </summary>
    internal static class Scratch
    {
        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PatchProgramTests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// A manifest with one component whose one command holds the given Copies, Deletes or
        /// Settings entries (each passed as its XML).
        /// </summary>
        public static string Manifest(string component, params string[] entries)
        {
            string copies = "", deletes = "", settings = "";
            foreach (string entry in entries)
            {
                if (entry.StartsWith("<UpgradeCopy>")) copies += entry;
                else if (entry.StartsWith("<UpgradeDelete>")) deletes += entry;
                else settings += entry;
            }
            return "<?xml version=\"1.0\"?><UpgradeManifest><Components><UpgradeComponent><Type>Service</Type><Name>" + component
                + "</Name><Commands><UpgradeCommand><Copies>" + copies + "</Copies><Deletes>" + deletes + "</Deletes><Settings>" + settings
                + "</Settings><Processes /></UpgradeCommand></Commands></UpgradeComponent></Components></UpgradeManifest>";
        }
    }
}
