// Stand-in for the Inetlab.SMPP library (not served by any registry here): only the members the project calls.
using System;
using System.IO;

namespace Inetlab.SMPP
{
    public static class LicenseManager
    {
        public static void SetLicense(Stream licenseStream)
        {
            throw new InvalidOperationException("Inetlab.SMPP licence refused: no licence is valid for this stand-in.");
        }
    }
}
