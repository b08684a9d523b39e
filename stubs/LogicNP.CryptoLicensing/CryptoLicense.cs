// Stand-in for the commercial LogicNP.CryptoLicensing library, which no registry here serves.
// It holds only what CustomCryptoLicense calls. It has no validation key, so it refuses every
// licence code; no key is made for it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
    public class CryptoLicense
    {
        /// <summary>
        /// A code for this machine, hashed from its name, processor count and platform, so it
        /// is the same on every run.
        /// </summary>
        public string GetLocalMachineCodeAsString()
        {
            string identity = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.Platform;
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(identity)));
            }
        }

        /// <summary>
        /// Always false: every licence code is refused.
        /// </summary>
        public bool ValidateLicenseCode(string licenseCode) => false;
    }
}
