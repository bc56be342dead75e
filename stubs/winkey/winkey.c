/*
 * Stand-in for winkey.dll, the native licence library that PatchProgram.LicenseHelper imports.
 * It holds only the functions LicenseValidation calls, and it always refuses: OpenLicense opens
 * no licence, so LicenseValidation runs in demonstration mode. No input or setting makes it
 * accept a licence.
 */

/* No licence can be opened: the handle is always 0. */
int OpenLicense(const char *name)
{
    (void)name;
    return 0;
}

/* DBK_UNLICENSED: no handle is ever activated. */
int CheckActivation(int handle)
{
    (void)handle;
    return 1;
}

int CloseLicense(int handle, const char *name)
{
    (void)handle;
    (void)name;
    return 0;
}

/* No key is ever read: nothing is written to buffer and 0 characters are returned. */
int ReadLicenseKey(int handle, const char *name, char *buffer, int bufferLen)
{
    (void)handle;
    (void)name;
    (void)buffer;
    (void)bufferLen;
    return 0;
}
