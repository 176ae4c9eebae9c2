/*
 * Holds a backup job's id, name, repository and schedule switch, and writes them to and reads them
 * from one unformatted XML element with one attribute per setting.
 */
using System;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// The editable settings of a backup job.
    /// </summary>
    public class CDbBackupJobInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid RepositoryId { get; set; }

        public bool ScheduleEnabled { get; set; }

        public string Serial()
        {
            // A null Name is written as an empty string, so Unserial gives back "" instead of
            // null.
            return new XElement("JobInfo", new XAttribute("Id", Id), new XAttribute("Name", Name ?? ""),
                new XAttribute("RepositoryId", RepositoryId), new XAttribute("ScheduleEnabled", ScheduleEnabled)).ToString(SaveOptions.DisableFormatting);
        }

        public static CDbBackupJobInfo Unserial(string text)
        {
            XElement element = XElement.Parse(text);
            // A missing Id, RepositoryId or ScheduleEnabled attribute makes its value-type cast
            // throw, as does malformed text; a missing Name yields null.
            return new CDbBackupJobInfo
            {
                Id = (Guid)element.Attribute("Id"),
                Name = (string)element.Attribute("Name"),
                RepositoryId = (Guid)element.Attribute("RepositoryId"),
                ScheduleEnabled = (bool)element.Attribute("ScheduleEnabled"),
            };
        }
    }
}
