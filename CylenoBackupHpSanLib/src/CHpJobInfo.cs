/*
 * Wraps a single job's XML element and reads its status, progress, result and names from
 * attributes on each access, without caching anything.
 */
using System;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    public class CHpJobInfo
    {
        private XmlNode _rootNode;

        public CHpJobInfo(XmlNode rootNode)
        {
            _rootNode = rootNode;
        }

        /// <summary>
        /// A missing "result" attribute reads as 0, so a job without one counts as successful.
        /// </summary>
        public bool IsSuccess
        {
            get 
            {
                return (0 == Result)? true : false;
            }
        }

        public string AppIntegrationName
        {
            get
            {
                return CXmlHelper.GetAttrValue(_rootNode, "applicationIntegration");
            }
        }

        public string Description
        {
            get
            {
                return CXmlHelper2.FindAttrAsString(_rootNode, "description", String.Empty);
            }
        }

        public int Percent
        {
            get
            {
                return CXmlHelper.GetIntAttrValue(_rootNode, "percentComplete");
            }
        }

        public int Result
        {
            get
            {
                return CXmlHelper2.FindAttrAsInt32(_rootNode, "result", 0);
            }
        }

        public string Status
        {
            get
            {
                return CXmlHelper.GetAttrValue(_rootNode, "status");
            }
        }

        public bool IsCompleted 
        {
            get 
            {
                // The comparison ignores case, so "completed" and "COMPLETED" also count.
                return String.Compare(Status, "Completed", true) == 0 ? true : false;
            }
        }

        public string VolumeName
        {
            get
            {
                return CXmlHelper.GetAttrValue(_rootNode, "volumeName");
            }
        }

        public string SnapshotName
        {
            get
            {
                return CXmlHelper.GetAttrValue(_rootNode, "snapshotName");
            }
        }

        public bool IsVmwareIntegration
        {
            get
            {
                // True for any casing of "VmWare" in the applicationIntegration attribute.
                return 0 == String.Compare(AppIntegrationName, "VmWare", true) ? true : false;
            }
        }
    }
}
