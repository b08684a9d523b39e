using System;

namespace BrileBex.Infrastructure.Converter
{
    public class UtfDebugConverter
    {
        private static UtfDebugConverter instance;

        public static UtfDebugConverter Instance => instance ?? (instance = new UtfDebugConverter());

        public void ConverterText(ref string text) => throw new NotImplementedException();
    }
}
