/*
 * Contract for a UI controller that exposes the current validation submission and accepts the
 * finished report.
 */
namespace OffhostValidationTools.Ui.Helpers
{
   public interface IHvDetailsController
   {
      CHvValidateSubmission Submissions { get;}
      void SetResult (COffhostValidationXmlReport report);
   }
}
