/*
 * Wraps one volume's node in the validation XML report, storing the mount point, result and
 * details as attributes and reading the result and details back.
 */
using System;
using System.Xml;
using Cyleno.Backup.Common;

namespace OffhostValidationTools
{
   internal class CVolumeValidationXmlResult
   {
      private XmlNode _volumeNode;

      public CVolumeValidationXmlResult(XmlNode volumeNode, string mountPoint)
      {
         _volumeNode = volumeNode;
         CXmlHelper.SetAttr(volumeNode, COffhostValidationXmlTags.XML_VOLUME_MOUNTPOINT_ATTR, mountPoint);
         // A new node starts as ENone with details "n/a", so GetVolumeResult has a value to parse
         // even before a check runs.
         SetVolumeResult(EValidationResult.ENone, "n/a");
      }

      public void SetVolumeResult(EValidationResult status, string title, params object[] args)
      {
         // The title is a format string, so a title with {0} placeholders takes its values from
         // args.
         string details = String.Format(title, args);
         CXmlHelper.SetAttr(_volumeNode, COffhostValidationXmlTags.XML_VOLUME_RESULT_ATTR, status.ToString());
         CXmlHelper.SetAttr(_volumeNode, COffhostValidationXmlTags.XML_VOLUME_DETAILS_ATTR, details);
      }

      public EValidationResult GetVolumeResult ()
      {
         string resultAttr = CXmlHelper.GetAttrValue(_volumeNode, COffhostValidationXmlTags.XML_VOLUME_RESULT_ATTR);
         return (EValidationResult)Enum.Parse(typeof(EValidationResult), resultAttr);
      }

      public string GetVolumeDetails ()
      {
         return CXmlHelper.GetAttrValue(_volumeNode, COffhostValidationXmlTags.XML_VOLUME_DETAILS_ATTR);
      }
   }
}
