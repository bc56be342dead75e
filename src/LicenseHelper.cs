/*
 * Validates a license through native winkey.dll calls and reports which optional features it
 * enables. LicenseValidation opens the license by name and treats a zero handle as unlicensed;
 * otherwise CheckActivation supplies the result code. Invalid licenses end the check at once,
 * while licensed or unlicensed results set DemonstrationMode. When a handle is open, the company
 * name and license number keys must both be present, and then optional OCR and AutoDeposit keys
 * adjust the out flags. The handle is closed before every return that follows a nonzero open.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PatchProgram
{
    public static class LicenseHelper
    {
        public const string COMPANY_NAME = "Company Name";
        public const string LICENSE_NUMBER = "License number";

        /// <summary>
        /// Result codes from CheckActivation, which LicenseValidation also returns; its own -1 for
        /// a missing required key lies outside this range.
        /// </summary>
        public const int DBK_LICENSED = 0;
        public const int DBK_UNLICENSED = 1;
        public const int DBK_INVALID_LICENSE = 2;
        public const int DBK_INVALID_CHECKSUM = 3;
        public const int DBK_MAX_KEYS = 16;
        public const int DBK_MAX_KEY_LENGTH = 21;
        public const int DBK_MAX_VALUE_LENGTH = 101;

        /// <summary>
        /// Used both as the StringBuilder capacity and as the bufferLen argument to ReadLicenseKey,
        /// so the two always agree.
        /// </summary>
        private const int READ_BUFFER_LENGTH = 100;

        /// <summary>
        /// No CharSet is given, so string arguments marshal as ANSI; callers here treat a handle of
        /// 0 as failure to open.
        /// </summary>
        [DllImport("winkey.dll")]
        public static extern int CreateLicense(string licenseNo);

        [DllImport("winkey.dll")]
        public static extern int OpenLicense(string name);

        [DllImport("winkey.dll")]
        public static extern int CloseLicense(int handle, string name);

        [DllImport("winkey.dll")]
        public static extern int CheckActivation(int handle);

        /// <summary>
        /// LicenseValidation treats a return of 0 or less as key absent and a positive return as a
        /// value written into buffer.
        /// </summary>
        [DllImport("winkey.dll")]
        public static extern int ReadLicenseKey(int handle, string name, StringBuilder buffer, int bufferLen);

        [DllImport("winkey.dll")]
        public static extern int WriteLicenseKey(int handle, string keyName, string keyValue);

        [DllImport("winkey.dll")]
        public static extern int ComputeChecksum(int handle, StringBuilder buffer, string bufferLen);

        [DllImport("winkey.dll")]
        public static extern int SetActivationKey(int handle, string keyValue);

        [DllImport("winkey.dll")]
        public static extern int GetNthKey(int handle, int n, StringBuilder buffer, int bufferLen);

        [DllImport("winkey.dll")]
        public static extern int GetNthValue(int handle, int n, StringBuilder buffer, int bufferLen);

        [DllImport("winkey.dll")]
        public static extern int ValidHex(string s);

        [DllImport("winkey.dll")]
        public static extern int NumKeys(int handle);

        [DllImport("winkey.dll")]
        public static extern int DecryptBuffer(string src, string dest, int length, int seed);

        [DllImport("winkey.dll")]
        public static extern int EncryptBuffer(string src, int dest, int length, int seed);

        [DllImport("winkey.dll")]
        public static extern int EncryptFile(string srcFile, string destFile, int seed);

        [DllImport("winkey.dll")]
        public static extern int DecryptFile(string srcFile, string destFile, int seed);

        /// <summary>
        /// Set by LicenseValidation: true for DBK_UNLICENSED, false for DBK_LICENSED; any other
        /// activation result leaves the previous value.
        /// </summary>
        public static bool DemonstrationMode { set; get; }

        public static int LicenseValidation(string licenseName, out bool ocrenabled, out bool autodepositenabled)
        {
            string licenseNo = "";
            string coName = "";

            // These defaults stand when an optional key is absent or holds an unrecognized value.
            ocrenabled = true;
            autodepositenabled = false;

            int res = -1;

            int handle = OpenLicense(licenseName);

            // demonstration mode activation
            if (handle == 0)
                res = DBK_UNLICENSED;
            else
                res = CheckActivation(handle);

            // Codes other than the four listed fall through without changing DemonstrationMode and
            // go on to the key reads.
            switch (res)
            {
                case DBK_UNLICENSED:
                    DemonstrationMode = true;
                    break;

                case DBK_LICENSED:
                    DemonstrationMode = false;
                    break;

                case DBK_INVALID_LICENSE:
                case DBK_INVALID_CHECKSUM:
                    // The handle is nonzero here, because a zero handle always yields
                    // DBK_UNLICENSED.
                    CloseLicense(handle, "");
                    return res;
            }


            // A zero handle skips every read and returns DBK_UNLICENSED with OCR on and
            // AutoDeposit off.
            if (handle != 0)
            {
                // One builder is reused for every read, so each value is copied with ToString
                // before the next read overwrites it.
                StringBuilder value = new StringBuilder(READ_BUFFER_LENGTH);

                int reslen = LicenseHelper.ReadLicenseKey(handle, COMPANY_NAME, (value), READ_BUFFER_LENGTH);

                // company name not found
                if (reslen <= 0)
                {
                    CloseLicense(handle, "");
                    // Returning -1 keeps a missing required key distinct from the 0 to 3 result
                    // codes.
                    return (-1);
                }

                coName = (string)value.ToString();

                reslen = LicenseHelper.ReadLicenseKey(handle, LICENSE_NUMBER, (value), READ_BUFFER_LENGTH);

                // license number not found
                if (reslen <= 0)
                {
                    CloseLicense(handle, "");
                    return (-1);
                }

                licenseNo = (string)value.ToString();

                // see if optional ocr enable is defined
                reslen = LicenseHelper.ReadLicenseKey(handle, "OCR enabled", (value), READ_BUFFER_LENGTH);
                if (reslen > 0)
                {
                    string temp = value.ToString();
                    // Matching ignores case for words but not digits: "Yes" becomes "YES" and
                    // turns OCR on, while "2" or "off" matches nothing and leaves the default
                    // true.
                    if (temp == "0" || temp.ToUpper() == "FALSE" || temp.ToUpper() == "NO")
                        ocrenabled = false;
                    else if (temp == "1" || temp.ToUpper() == "TRUE" || temp.ToUpper() == "YES")
                        ocrenabled = true;
                }

                // see if optional AutoDeposit enable is defined
                reslen = LicenseHelper.ReadLicenseKey(handle, "AutoDeposit Support", (value), READ_BUFFER_LENGTH);
                // The same word and digit rules as for OCR apply; an unrecognized value leaves
                // AutoDeposit false.
                if (reslen > 0)
                {
                    string temp = value.ToString();
                    if (temp == "0" || temp.ToUpper() == "FALSE" || temp.ToUpper() == "NO")
                        autodepositenabled = false;
                    else if (temp == "1" || temp.ToUpper() == "TRUE" || temp.ToUpper() == "YES")
                        autodepositenabled = true;
                }
                else
                {
                    reslen = LicenseHelper.ReadLicenseKey(handle, "AutoDeposit Support", (value), READ_BUFFER_LENGTH);
                    if (reslen > 0)
                    {
                        string temp = value.ToString();
                        if (temp == "0" || temp.ToUpper() == "FALSE" || temp.ToUpper() == "NO")
                            autodepositenabled = false;
                        else if (temp == "1" || temp.ToUpper() == "TRUE" || temp.ToUpper() == "YES")
                            autodepositenabled = true;
                    }
                }

                // This closes the handle on the success path; res is still the CheckActivation
                // code, normally DBK_LICENSED here.
                CloseLicense(handle, "");
            }

            return (res);
        }
    }
}
