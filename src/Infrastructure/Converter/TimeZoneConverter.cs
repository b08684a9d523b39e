using BrileBex.Infrastructure.Utilities;
using System;

namespace BrileBex.Infrastructure.Converter
{
    public class TimeZoneConverter : Singleton<TimeZoneConverter>
    {
        public string GetLocalTimeZone() => TimeZoneInfo.Local.Id;
    }
}
