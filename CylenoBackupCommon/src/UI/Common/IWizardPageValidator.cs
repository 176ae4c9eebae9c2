namespace Cyleno.Backup.UI.Common
{
    /// <summary>
    /// A wizard page's content that can refuse to let the user move on.
    /// </summary>
    public interface IWizardPageValidator
    {
        /// <summary>
        /// False, with the reason in <paramref name="error"/>, when the page may not be left.
        /// </summary>
        bool Validate(out string error);
    }
}
