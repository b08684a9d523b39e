// Stand-in for the commercial LogicNP.CryptoLicensing library, which no registry here serves.
using System;

namespace LogicNP.CryptoLicensing
{
    public class CryptoLicense
    {
        public string GetLocalMachineCodeAsString() => throw new NotImplementedException();
    }
}
