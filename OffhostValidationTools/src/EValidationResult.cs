/*
 * Outcome levels for a check, where ENone (-1) marks one not yet decided.
 */
namespace OffhostValidationTools
{
	public enum EValidationResult
	{
      ENone = -1,
		ESucceeded = 0,
		EWarning,
		EFailed
	}
}
