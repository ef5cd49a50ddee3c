using System;

namespace Launcher.Src.Utils.Date
{
    static class TimeConverter
    {
        // Unix time in seconds, read as UTC to compare with File.GetLastWriteTimeUtc.
        public static DateTime UnixTimeToDateTime(long seconds) => DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;

        public static long ConvertToUnixTime(DateTime date) => new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeSeconds();
    }
}
