/*
 * Carries a file-level restore job's state, its two log USNs and its two sets of log lines,
 * written as one XML element with the state and USNs as attributes and each log line as its own
 * child element.
 */
using System.Linq;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A file-level restore job's state and the job log and file log records newer than the USNs asked for.
    /// </summary>
    public class CFLRJobInfo
    {
        public string State { get; set; }

        public long LogUsn { get; set; }

        public long FileLogUsn { get; set; }

        public string[] Log { get; set; }

        public string[] FileLog { get; set; }

        public string Serial()
        {
            // State, Log and FileLog must not be null; each list keeps its order, with all Log
            // children written before the FileLog children.
            return new XElement("FlrJobInfo", new XAttribute("State", State), new XAttribute("LogUsn", LogUsn), new XAttribute("FileLogUsn", FileLogUsn),
                Log.Select(line => new XElement("Log", line)), FileLog.Select(line => new XElement("FileLog", line))).ToString(SaveOptions.DisableFormatting);
        }

        public static CFLRJobInfo Unserial(string text)
        {
            XElement element = XElement.Parse(text);
            // Children are picked back out by element name, each array in document order; a kind
            // with no children gives an empty array.
            return new CFLRJobInfo
            {
                State = (string)element.Attribute("State"),
                LogUsn = (long)element.Attribute("LogUsn"),
                FileLogUsn = (long)element.Attribute("FileLogUsn"),
                Log = element.Elements("Log").Select(line => line.Value).ToArray(),
                FileLog = element.Elements("FileLog").Select(line => line.Value).ToArray(),
            };
        }
    }
}
