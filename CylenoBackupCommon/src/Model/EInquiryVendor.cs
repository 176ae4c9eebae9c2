namespace Cyleno.Backup.Model
{
    /// <summary>
    /// Storage vendors known by the vendor id of their SCSI inquiry data.
    /// </summary>
    public enum EInquiryVendor
    {
        None = 0,
        Hp,
        NetApp,
        Emc,
        Dell,
    }
}
