namespace OffhostValidationTools.Ui.Helpers
{
    /// <summary>
    /// Controller to manage the summary page
    /// </summary>
    public interface IHvValidateSummaryController
    {
        /// <summary>
        /// Text shown on the summary page after validation.
        /// </summary>
        string Summary { get; }
        COffhostValidationXmlReport Report { get; }
    }
}
