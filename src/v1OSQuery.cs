using System;
using System.Runtime.InteropServices;

using Microsoft.VisualBasic.Devices;

using System.Management;
using System.Security.Principal;


namespace PatchProgram
{
    /// <summary>
    /// Windows version checks, based on environment values and the native GetVersionEx call.
    /// </summary>
    public class v1OSQuery
    {


        // In the OSVERSIONINFOEX structure we create to encapsulate the version info returned
        // from the OS, the wSuiteMask and wProductType parameters provide access to platform specific
        // details on the platform the OS is running on.
        // 
        // These constants define the possible values for those structure members.
        private const int VER_NT_WORKSTATION = 1;
        private const int VER_NT_DOMAIN_CONTROLLER = 2;
        private const int VER_NT_SERVER = 3;
        private const int VER_SUITE_SMALLBUSINESS = 1;
        private const int VER_SUITE_ENTERPRISE = 2;
        private const int VER_SUITE_TERMINAL = 16;
        private const int VER_SUITE_DATACENTER = 128;
        private const int VER_SUITE_SINGLEUSERTS = 256;
        private const int VER_SUITE_PERSONAL = 512;
        private const int VER_SUITE_BLADE = 1024;


        /// <summary>
        /// GetVersionEx fills this struct by position. Field order and sizes must therefore match
        /// the native OSVERSIONINFOEX, and dwOSVersionInfoSize must hold Marshal.SizeOf of it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct OSVERSIONINFOEX
        {
            // The OSVersionInfoSize field must be set to Marshal.SizeOf(this class) before API call.
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            /// <summary>
            /// With CharSet.Ansi this is a fixed 128-character buffer, which is part of the native
            /// struct size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public Int16 wServicePackMajor;
            public Int16 wServicePackMinor;
            public Int16 wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        };


        /// <summary>
        /// This will check if we are truly running a 64 bit os with a 32 bit .net app by checking the Program Files folder path
        /// </summary>
        /// <returns>
        /// Boolean indicating if we are running on 64 bit o/s, of a 32 but o/s
        /// </returns>
        public static bool Is64BitOSFromX86CompiledApp()
        {
            // A 32-bit process on 64-bit Windows is given the Program Files (x86) path, so the
            // test looks for "X86" in the path text.
            string myPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            return myPath.ToUpper().Contains("X86");
        }

        /// <summary>
        /// This will check if we are truly running a 64 bit os with a non x86 compiled app
        /// </summary>
        /// <returns></returns>
        public static bool Is64BitOSFromNonX86CompiledApp()
        {
            // PROCESSOR_ARCHITECTURE follows the process bitness. A 32-bit process on 64-bit
            // Windows sees x86, so this is true only in a 64-bit process. If the variable is not
            // set, ToUpper throws.
            string architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            return architecture.ToUpper().Contains("AMD64");
        }





        /// <summary>
        /// This method is used to check if the service is a Terminal Server Service
        /// </summary>
        /// <param name="binstallts"></param>
        /// <returns></returns>
        public static int PDRVSelectIsTS(ref bool binstallts)
        {

            // Return codes: -1 when GetVersionEx fails, 0 when the major version is not 4, 5 or 6,
            // otherwise 1. binstallts is set only for 4.x, 5.0 to 5.2 and 6.0 to 6.3. Any other
            // minor number leaves it as the caller passed it.
            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();

            // Major and minor are taken from Environment.OSVersion, and only wProductType comes
            // from GetVersionEx. Without an application manifest, Windows 8.1 and later report 6.2
            // here.
            OperatingSystem osInfo = System.Environment.OSVersion;

            // The OSVersionInfoSize field must be set to the size of the OSVERSIONINFOEX 
            // structure before making the GetVersionEx API call.

            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));

            // Attempt to the extended operating system version information via the 
            // GetVersionEx API call.  Since our structure was designed to encapsulate the
            // the OSVERSIONINFOEX structure we can pass in a reference to our encapsulating
            // structure.

            if (GetVersionEx(ref osVersionInfo) == false) return -1;

            // If the major version number is 4, then we're either on Windows NT 4.0 in
            // which case the platform id will be VER_PLATFORM_WIN32_NT and the product type
            // field will indicate what version (Server, Domain controller or Workstation).

            if (osInfo.Version.Major == 4)
            {

                // wProductType 1 means workstation. 2 (domain controller) and 3 (server) both set
                // binstallts to true.
                if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                    binstallts = false;
                else
                    binstallts = true;
            }

            // If the major version is 5, then we're either on Windows 2000 or XP or 2003
            // which will indicate a version of 5.0, 5.1, or 5.2, respectively.  The platform
            // id will always be VER_NT_WIN32 for both, so we need to check the minor version
            // number to differentiate between them.
            else if (osInfo.Version.Major == 5)
            {
                // 5.0 and 5.1 always give false, whatever the product type. Only 5.2 looks at
                // wProductType.
                if (osInfo.Version.Minor == 0)
                    binstallts = false;
                else if (osInfo.Version.Minor == 1)
                    binstallts = false;
                else if (osInfo.Version.Minor == 2)
                {
                    if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                        binstallts = false;
                    else
                        binstallts = true;
                }

            }
            // If the major version is 6, then we're either on a server or a workstation release,
            // based upon the minor number and the wProductType.
            else if (osInfo.Version.Major == 6)
            {
                if (osInfo.Version.Minor == 0)
                {
                    if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                        binstallts = false;
                    else
                        binstallts = true;
                }
                else if (osInfo.Version.Minor == 1)
                {
                    if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                        binstallts = false;
                    else
                        binstallts = true;
                }
                else if (osInfo.Version.Minor == 2)
                {
                    if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                        binstallts = false;
                    else
                        binstallts = true;
                }
                else if (osInfo.Version.Minor == 3)
                {
                    if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                        binstallts = false;
                    else
                        binstallts = true;
                }

            }
            else
                return 0;

            return 1;
        }

        /// <summary>
        /// Returns false on failure. The struct is passed by ref so the native call writes straight
        /// into it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

    }




}
