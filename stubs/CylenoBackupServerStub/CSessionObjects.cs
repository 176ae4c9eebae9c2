// Stand-in for the backup server's session object and its small services (client sponsor, config,
// security, licence); they work on the in-process server's state (CStubServer).
using System;
using System.Linq;
using System.Xml.Linq;
using Cyleno.Backup.Common;
using Cyleno.Backup.Model;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.ServerStub
{
    /// <summary>
    /// "Management.ISession": the enterprise manager's record and the getters of the session's services.
    /// </summary>
    internal class CSessionObject : CServerObject
    {
        public CSessionObject(CStubSession session) : base(session) { }

        public Guid SessionUID { get { return Session.SessionUID; } }

        public CRemoteObjRef ClientSponsor { get { return Server.Register("Management.IClientSponsor", new CSponsorObject(Session)); } }

        public string GetEMInfo()
        {
            XElement em = Data.Element("EnterpriseServer");
            return new CEnterpriseManagerInfo { ServerName = (string)em?.Attribute("ServerName"), Url = (string)em?.Attribute("Url") }.Serial();
        }

        /// <summary>
        /// False when no enterprise server is set, so there is no record to update.
        /// </summary>
        public bool TryUpdateEMInfo(string newEMInfo)
        {
            XElement em = Data.Element("EnterpriseServer");
            if (em == null)
                return false;
            CEnterpriseManagerInfo info = CEnterpriseManagerInfo.Unserial(newEMInfo);
            em.SetAttributeValue("ServerName", info.ServerName);
            em.SetAttributeValue("Url", info.Url);
            return true;
        }

        public CRemoteObjRef CreateDbExporter() { return Server.Register("Management.IDbExporter", new CDbExporterObject(Session)); }

        public CRemoteObjRef GetLicenseService() { return Server.Register("Management.ILicenseService", new CLicenseObject(Session)); }

        public CRemoteObjRef GetConfigService() { return Server.Register("Management.IConfigService", new CConfigObject(Session)); }

        public CRemoteObjRef GetJobManagementService() { return Server.Register("Management.IJobManagementService", new CJobObject(Session)); }

        public CRemoteObjRef GetSecurityService() { return Server.Register("Management.ISecurityService", new CSecurityObject(Session)); }

        public CRemoteObjRef GetHierarchyBrowserService() { return Server.Register("Management.IHierarchyBrowserService", new CHierarchyObject(Session)); }

        public CRemoteObjRef GetFileRestoreService() { return Server.Register("Management.IFileRestoreService", new CFileRestoreObject(Session)); }

        public void Close() { Server.CloseSession(Session); }
    }

    /// <summary>
    /// "Management.IClientSponsor": every call renews its session, so a keep-alive needs nothing more.
    /// </summary>
    internal class CSponsorObject : CServerObject
    {
        public CSponsorObject(CStubSession session) : base(session) { }

        public void KeepAlive() { }
    }

    internal class CConfigObject : CServerObject
    {
        public CConfigObject(CStubSession session) : base(session) { }

        public int GetCatalogPort() { return (int)Data.Attribute("CatalogPort"); }

        public Version GetProductVersion() { return new Version((string)Data.Attribute("ProductVersion")); }

        /// <summary>
        /// Keeps the finished job sessions of the last months only.
        /// </summary>
        public void SetJobSessionsRetention(long months)
        {
            Data.SetAttributeValue("SessionsRetention", months);
            Data.Elements("Job").Elements("Session")
                .Where(s => s.Attribute("End") != null && (DateTime)s.Attribute("End") < DateTime.UtcNow.AddMonths(-(int)months)).Remove();
        }
    }

    internal class CSecurityObject : CServerObject
    {
        public CSecurityObject(CStubSession session) : base(session) { }

        public string CryptCredentials(string username, string password, bool currentUser, bool isLocalProtect)
        {
            var creds = new CCredentials(username, password, isLocalProtect);
            return new XElement("Credentials", new XAttribute("UserName", username ?? ""), new XAttribute("EncryptedPassword", creds.EncryptedPassword),
                new XAttribute("CurrentUser", currentUser), new XAttribute("IsLocalProtect", isLocalProtect)).ToString();
        }
    }

    /// <summary>
    /// "Management.ILicenseService": stores the licence text it is given and hands it back unread;
    /// revoking frees the licence of the hosts named.
    /// </summary>
    internal class CLicenseObject : CServerObject
    {
        public CLicenseObject(CStubSession session) : base(session) { }

        private XElement License { get { return Data.Element("License"); } }

        public void SetLicense(string serializedLicense) { License.SetAttributeValue("Text", serializedLicense); }

        public string GetLicense() { return (string)License.Attribute("Text"); }

        public void RevokeLicense(string[] licenseHostsUids)
        {
            foreach (string uid in licenseHostsUids)
            {
                XElement host = License.Elements("Host").FirstOrDefault(h => string.Equals((string)h.Attribute("Uid"), uid, StringComparison.OrdinalIgnoreCase));
                if (host == null)
                    throw ExceptionFactory.Create("Host [{0}] holds no licence.", uid);
                host.Remove();
            }
        }

        public void SetEnterpriseServer(string enterpriseServerInfo)
        {
            CEnterpriseServerInfo info = CEnterpriseServerInfo.Deserialize(enterpriseServerInfo);
            ResetEnterpriseServer();
            Data.Add(new XElement("EnterpriseServer", new XAttribute("IsConnected", info.IsConnected),
                new XAttribute("ServerName", info.ServerName), new XAttribute("Url", info.Url)));
        }

        public void ResetEnterpriseServer() { Data.Elements("EnterpriseServer").Remove(); }
    }
}
