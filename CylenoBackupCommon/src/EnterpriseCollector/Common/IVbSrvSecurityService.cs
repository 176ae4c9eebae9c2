namespace Cyleno.Backup.EnterpriseCollector.Common
{
    public interface IVbSrvSecurityService
    {
        /// <summary>
        /// The server encrypts the password; the result is a CCredentials.
        /// </summary>
        object CryptCredentials(string username, string password, bool currentUser, bool isLocalProtect);
    }
}
