using LogicNP.CryptoLicensing;
using System;
using System.IO;

namespace BrileBex.Infrastructure.License
{
    public class CustomCryptoLicense : CryptoLicense
    {
        /// <summary>
        /// The licence code entered in LicenseDialog is saved here.
        /// </summary>
        public string LicenseFilePath => Environment.CurrentDirectory + "\\Data\\license.txt";

        public bool IsValid() => File.Exists(LicenseFilePath) && ValidateLicenseCode(File.ReadAllText(LicenseFilePath).Trim());
    }
}
