using System;
using System.Text;

namespace BrileBex.Infrastructure.Utilities
{
    public class Helper : Singleton<Helper>
    {
        public Encoding GetEncodingByBytes(byte[] bytes) => throw new NotImplementedException();
    }
}
