/*
 * Builds and reads one host's validation result inside an XML document. The constructor writes the
 * host name and creates the volumes and notes child elements under the given node. The Set and Add
 * methods append volume entries and host-level notes, and GetValidationStatus folds both back into
 * one status plus a "; "-joined details string. Volume objects live in an in-memory dictionary
 * keyed by mount point, while notes are read back from the XML, so volume results count only when
 * they were set through this instance.
 */
using System.Xml;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core;

namespace OffhostValidationTools
{
    public class CHostValidationXmlResult
    {
        private readonly XmlNode _hostNode;
        private readonly XmlNode _volumesNode;
        private readonly XmlNode _notesNode;

        /// <summary>
        /// Uses the default case-sensitive comparer, so "C:\" and "c:\" become two separate volume
        /// entries.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, CVolumeValidationXmlResult> _volumes =
            new System.Collections.Generic.Dictionary<string, CVolumeValidationXmlResult>();

        /// <summary>
        /// Writes into hostNode at once; Name later reads the host name back from the attribute set
        /// here, not from host.
        /// </summary>
        public CHostValidationXmlResult(XmlNode hostNode, CHost host)
        {
            _hostNode = hostNode;
            CXmlHelper.AddAttr(_hostNode, COffhostValidationXmlTags.XML_HOST_NAME_ATTR, host.Name);
            _volumesNode = CXmlHelper.AddElement(_hostNode, COffhostValidationXmlTags.XML_VOLUMES_NODE);
            _notesNode = CXmlHelper.AddElement(_hostNode, COffhostValidationXmlTags.XML_NOTES_NODE);
        }

        /// <summary>
        /// The three SetVolume methods share GetVolume, so repeated calls for one mount point reach
        /// the same volume object instead of adding a second volume element.
        /// </summary>
        public void SetVolumeWarning(string mountPoint, string title, params object[] args)
        {
            var volume = GetVolume(mountPoint);
            volume.SetVolumeResult(EValidationResult.EWarning, title, args);
        }

        public void SetVolumeSucceeded(string mountPoint, string title, params object[] args)
        {
            var volume = GetVolume(mountPoint);
            volume.SetVolumeResult(EValidationResult.ESucceeded, title, args);
        }

        public void SetVolumeFailed(string mountPoint, string title, params object[] args)
        {
            var volume = GetVolume(mountPoint);
            volume.SetVolumeResult(EValidationResult.EFailed, title, args);
        }

        public void AddWarning(string title, params object[] args)
        {
            AddNote(EValidationResult.EWarning, title, args);
        }

        public void AddError(string title, params object[] args)
        {
            AddNote(EValidationResult.EFailed, title, args);
        }

        /// <summary>
        /// Recomputes the whole status on every read and discards the details text.
        /// </summary>
        public EValidationResult ValidationStatus
        {
            get
            {
                string _; // details should be asked thru GetValidationStatus() directly
                return GetValidationStatus(out _);
            }
        }

        public string Name
        {
            get { return CXmlHelper.GetAttrValue(_hostNode, COffhostValidationXmlTags.XML_HOST_NAME_ATTR); }
        }

        /// <summary>
        /// Looking up first keeps the Dictionary.Add in AddVolume from throwing on a mount point
        /// already present.
        /// </summary>
        private CVolumeValidationXmlResult GetVolume(string mountPoint)
        {
            var volume = FindVolume(mountPoint);
            return volume ?? AddVolume(mountPoint);
        }

        private CVolumeValidationXmlResult AddVolume(string mountPoint)
        {
            var volumeNode = CXmlHelper.AddElement(_volumesNode, COffhostValidationXmlTags.XML_VOLUME_NODE);
            var volume = new CVolumeValidationXmlResult(volumeNode, mountPoint);
            _volumes.Add(mountPoint, volume);
            return volume;
        }

        private CVolumeValidationXmlResult FindVolume(string mountPoint)
        {
            return _volumes.TryGetValue(mountPoint, out var volume) ? volume : null;
        }

        public EValidationResult GetValidationStatus(out string details)
        {
            details = string.Empty;
            var status = EValidationResult.ESucceeded; // suppose host is OK

            // check notes (host-level errors)
            var notes = CXmlHelper.FindChildNodesByName(_notesNode, COffhostValidationXmlTags.XML_NOTE_NODE);
            if (notes.Length > 0)
            {
                status = EValidationResult.EWarning; // host has warnings at least
                foreach (var noteNode in notes)
                {
                    // Parses the type name that AddNote stored with ToString; text that is not a
                    // name of EValidationResult makes Enum.Parse throw.
                    var noteType =
                        (EValidationResult)
                            System.Enum.Parse(
                                typeof(EValidationResult),
                                CXmlHelper.GetAttrValue(noteNode, COffhostValidationXmlTags.XML_NOTE_TYPE_ATTR));
                    var noteMessage = CXmlHelper.GetAttrValue(noteNode, COffhostValidationXmlTags.XML_NOTE_MSG_ATTR);

                    // Compares the enum's underlying values: a note that ranks higher replaces the
                    // details collected so far, an equal one is appended, and a lower one adds
                    // nothing to details.
                    if (noteType > status)
                    {
                        status = noteType; // set as host status, as it is more severe
                        details = string.Empty;
                        details += "; " + noteMessage;
                    }
                    else if (noteType == status)
                    {
                        details += "; " + noteMessage;
                    }
                }
            }

            // sum up volume results
            foreach (var volume in _volumes.Values)
            {
                // Warning volumes add details only while status is not EFailed; a failed volume
                // always forces EFailed and appends, keeping earlier details. Example: an EWarning
                // note "disk low" gives EWarning with "; disk low", then a failed volume with
                // details "no provider" gives EFailed with "; disk low; no provider".
                if (volume.GetVolumeResult() == EValidationResult.EWarning && status != EValidationResult.EFailed)
                {
                    status = EValidationResult.EWarning;
                    details += "; " + volume.GetVolumeDetails();
                }

                if (volume.GetVolumeResult() == EValidationResult.EFailed)
                {
                    status = EValidationResult.EFailed;
                    details += "; " + volume.GetVolumeDetails();
                }
            }

            // remove redundant '; ' symbols which appear due to concatenation of details of host and volume
            if (details.StartsWith("; "))
            {
                // The example above ends as "disk low; no provider"; only the leading separator is
                // removed.
                details = details.Remove(0, 2);
            }
            return status;
        }

        private void AddNote(EValidationResult noteType, string title, params object[] args)
        {
            // Format throws FormatException when title's placeholders point past args, and literal
            // braces in title must be doubled.
            var noteText = string.Format(title, args);

            var noteNode = CXmlHelper.AddElement(_notesNode, COffhostValidationXmlTags.XML_NOTE_NODE);
            CXmlHelper.SetAttr(noteNode, COffhostValidationXmlTags.XML_NOTE_MSG_ATTR, noteText);
            // Stored as the enum name so GetValidationStatus can parse it back.
            CXmlHelper.SetAttr(noteNode, COffhostValidationXmlTags.XML_NOTE_TYPE_ATTR, noteType.ToString());
        }
    }
}
