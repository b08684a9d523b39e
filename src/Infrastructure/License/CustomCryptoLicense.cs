using LogicNP.CryptoLicensing;
using System;

namespace BrileBex.Infrastructure.License
{
    public class CustomCryptoLicense : CryptoLicense
    {
        public string LicenseFilePath => throw new NotImplementedException();

        public bool IsValid() => throw new NotImplementedException();
    }
}
