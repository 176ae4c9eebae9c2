namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A disk of a host: its device id, its name and the SCSI inquiry data of its controller.
    /// </summary>
    public class CDiskDescriptor
    {
        public CDiskDescriptor(string deviceId, string name, string controllerInquiry)
        {
            DeviceId = deviceId;
            Name = name;
            ControllerInquiry = controllerInquiry ?? string.Empty;
        }

        public string DeviceId { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Vendor (8 characters), product (16) and revision (4), as the inquiry answers them; empty when unknown.
        /// </summary>
        public string ControllerInquiry { get; private set; }
    }
}
