/*
 * Declares the option enums used by the upgrade code; their members take implicit values from 0
 * upward in declaration order.
 */
using System.IO;

namespace PatchProgram.Upgrade
{
    public enum LocationTypes
    {
        File,
        Directory
    }

    public enum ConfigTypes
    {
        v1iniformat,
        appsettings
    }

    public enum CopyTypes
    {
        CopyIfNew, 
        CopyAlways,
        CopyIfNotExists
    }

    public enum SettingsRules
    {
        AlwaysAdd,
        UpdateOnly,
        Remove
    }
}
