namespace Cyleno.Backup.UI.Common
{
    /// <summary>
    /// A wizard page's content that refreshes itself when the page is entered.
    /// </summary>
    public interface IWizardPageView
    {
        void UpdateView();
    }
}
