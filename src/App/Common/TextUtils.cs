using System;

namespace Branovia.BitcoinDealer.App.Common
{
    /// <summary>
    /// Util class for work with texts and formatting.
    /// </summary>
    public static class TextUtils
    {
        private const string TimeFormatHours = "{0:00}:{1:00}";

        public static string FormatIntervalHM(long ticks)
        {
            return string.Format(TimeFormatHours, ticks / TimeSpan.TicksPerHour, (ticks % TimeSpan.TicksPerHour) / TimeSpan.TicksPerMinute);
        }
    }
}
