namespace Cyleno.Backup.UI.Common
{
    /// <summary>
    /// The user's answer to an <see cref="Informer"/> question.
    /// </summary>
    public enum Answer
    {
        Yes,
        No
    }
}
