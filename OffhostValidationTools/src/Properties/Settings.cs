using System.Configuration;

namespace OffhostValidationTools.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono writes a setting that was not assigned in this session as an empty value (losing, e.g.,
        /// XltFileName's default); assigning each one its own value first makes it written as it is.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            base.Save();
        }
    }
}
