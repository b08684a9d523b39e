using System;

namespace BrileBex.Infrastructure.Converter
{
    public class TimeZoneConverter
    {
        private static TimeZoneConverter instance;

        public static TimeZoneConverter Instance => instance ?? (instance = new TimeZoneConverter());

        public string GetLocalTimeZone() => TimeZoneInfo.Local.Id;
    }
}
