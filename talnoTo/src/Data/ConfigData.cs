/*
 * Holds the settings Config stores as JSON; initializers supply defaults for absent files and
 * missing properties, e.g. LoginOption becomes AnyAccount and SendDelayedHour 1.
 */
using System;

using talnoTo.Types;

namespace talnoTo.Data
{
    public class ConfigData
    {
        public DelayOption DelayOption { get; set; }
        public SendOption SendOption { get; set; }
        public LoginOption LoginOption { get; set; } = LoginOption.AnyAccount;

        public DateTime SendDelayedClockTime { get; set; } = DateTime.MinValue;
        public int SendDelayedHour { get; set; } = 1;
        public int SendDelayedMinutes { get; set; }

        public string FromAdress { get; set; } = "";
        public bool UseCustomFromAddress { get; set; }
    }
}
