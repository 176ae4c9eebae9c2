/*
 * Contract for a server's license: set it from serialized text, read it, revoke it by host ids,
 * and bind or unbind the enterprise server.
 */
namespace Cyleno.Backup.EnterpriseCollector.Common
{
    public interface IVbSrvLicenseService
    {
        void SetLicense(string serializedLicense);

        void RevokeLicense(string[] licenseHostsUids);

        string GetLicense();

        void SetEnterpriseServer(CVbSrvEntServerInfo enterpriseServerInfo);

        void ResetEnterpriseServer();
    }
}
