/*
 * Collects, as public static strings, the element and attribute names of the offhost validation
 * XML report, so code that writes or reads the report can share one spelling of each name.
 */
namespace OffhostValidationTools
{
    class COffhostValidationXmlTags
    {
        public static string XML_ROOT_NODE = "COffhostValidationReport";
        public static string XML_OFFHOST_NODE = "Offhost";
        public static string XML_OFFHOST_NAME_ATTR = "Name";
        public static string XML_HOSTS_NODE = "Hosts";
        public static string XML_HOST_NODE = "Host";
        public static string XML_VOLUMES_NODE = "Volumes";
        public static string XML_VOLUME_NODE = "Volume";

        /// <summary>
        /// Several fields hold the same text, such as "Name" or "Result", but each is a separate
        /// field, and none is const or readonly, so assigning one at run time changes only that
        /// field.
        /// </summary>
        public static string XML_HOST_NAME_ATTR = "Name";
        public static string XML_HOST_RESULT_ATTR = "Result";
        public static string XML_HOST_RESULTDESC_ATTR = "ResultDescription";
        public static string XML_NOTES_NODE = "Notes";
        public static string XML_NOTE_NODE = "Note";
        public static string XML_NOTE_MSG_ATTR = "Msg";
        public static string XML_NOTE_TYPE_ATTR = "Type";

        public static string XML_VOLUME_MOUNTPOINT_ATTR = "MountPoint";
        public static string XML_VOLUME_RESULT_ATTR = "Result";
        public static string XML_VOLUME_DETAILS_ATTR = "Details";
    }
}
