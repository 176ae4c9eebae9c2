/*
 * A job's daily schedule switch and time of day, with static methods that write them to and read
 * them from one XML element.
 */
using System;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A job's schedule: daily at a time of day, when enabled.
    /// </summary>
    public class ScheduleOptions
    {
        public bool Enabled { get; set; }

        public TimeSpan DailyTime { get; set; }

        public static string Serialize(ScheduleOptions options)
        {
            // XAttribute writes the TimeSpan as an XML duration, e.g. PT2H30M for 02:30, which the
            // TimeSpan cast in Deserialize reads back.
            return new XElement("Schedule", new XAttribute("Enabled", options.Enabled), new XAttribute("DailyTime", options.DailyTime))
                .ToString(SaveOptions.DisableFormatting);
        }

        public static ScheduleOptions Deserialize(string text)
        {
            XElement element = XElement.Parse(text);
            // Both attributes are required; a missing one makes its value-type cast throw.
            return new ScheduleOptions { Enabled = (bool)element.Attribute("Enabled"), DailyTime = (TimeSpan)element.Attribute("DailyTime") };
        }
    }
}
