using System;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// Runs a job again every period, counted from its daily time.
    /// </summary>
    public class CAutoScheduleOptions
    {
        public TimeSpan Period { get; set; }

        public string Serial()
        {
            return new XElement("AutoSchedule", new XAttribute("Period", Period)).ToString(SaveOptions.DisableFormatting);
        }

        public static CAutoScheduleOptions Unserial(string text)
        {
            return new CAutoScheduleOptions { Period = (TimeSpan)XElement.Parse(text).Attribute("Period") };
        }
    }
}
