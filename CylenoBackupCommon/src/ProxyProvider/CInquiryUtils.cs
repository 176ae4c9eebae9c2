/*
 * Maps the vendor field at the start of SCSI inquiry text to one of the known storage vendors.
 */
using System;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public static class CInquiryUtils
    {
        /// <summary>
        /// The storage vendor named by the vendor id, the first 8 characters of SCSI inquiry data.
        /// </summary>
        public static EInquiryVendor GetVendor(string inquiry)
        {
            // Keeps at most 8 characters, then trims the padding and upper-cases, so "NetApp  LUN"
            // gives "NETAPP"; inquiry must not be null.
            string vendorId = (inquiry.Length > 8 ? inquiry.Substring(0, 8) : inquiry).Trim().ToUpperInvariant();
            switch (vendorId)
            {
                case "HP":
                case "HPE":
                case "LEFTHAND":
                case "3PARDATA":
                    return EInquiryVendor.Hp;
                case "NETAPP":
                    return EInquiryVendor.NetApp;
                case "DGC":
                case "EMC":
                    return EInquiryVendor.Emc;
                case "DELL":
                case "EQLOGIC":
                case "COMPELNT":
                    return EInquiryVendor.Dell;
                // Any other id, an empty one included, maps to None.
                default:
                    return EInquiryVendor.None;
            }
        }
    }
}
