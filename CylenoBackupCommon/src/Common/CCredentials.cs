using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// An account name with its password, kept encrypted for this user or this machine.
    /// </summary>
    public class CCredentials
    {
        private readonly string _userName;
        private readonly string _encryptedPassword;
        private readonly bool _currentUser;
        private readonly bool _isLocalProtect;

        public CCredentials(string userName, string password, bool isLocalProtect = false)
            : this(userName, Protect(password, isLocalProtect), false, isLocalProtect)
        {
        }

        private CCredentials(string userName, string encryptedPassword, bool currentUser, bool isLocalProtect)
        {
            _userName = userName;
            _encryptedPassword = encryptedPassword;
            _currentUser = currentUser;
            _isLocalProtect = isLocalProtect;
        }

        public string UserName { get { return _userName; } }

        public string EncryptedPassword { get { return _encryptedPassword; } }

        /// <summary>
        /// True when the account of the running process is meant rather than this name and password.
        /// </summary>
        public bool CurrentUser { get { return _currentUser; } }

        /// <summary>
        /// True when the password is encrypted for this machine, false when for this user.
        /// </summary>
        public bool IsLocalProtect { get { return _isLocalProtect; } }

        public string GetPassword()
        {
            if (string.IsNullOrEmpty(_encryptedPassword))
                return string.Empty;
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(_encryptedPassword), null, Scope(_isLocalProtect));
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Reads credentials from their XML form:
        /// &lt;Credentials UserName="" EncryptedPassword="" CurrentUser="" IsLocalProtect=""/&gt;.
        /// </summary>
        public static CCredentials Deserialize(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode node = doc.DocumentElement;
            return new CCredentials(CXmlHelper.GetAttrValue(node, "UserName"), CXmlHelper.GetAttrValue(node, "EncryptedPassword"),
                bool.Parse(CXmlHelper.GetAttrValue(node, "CurrentUser")), bool.Parse(CXmlHelper.GetAttrValue(node, "IsLocalProtect")));
        }

        private static string Protect(string password, bool isLocalProtect)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password ?? string.Empty), null, Scope(isLocalProtect));
            return Convert.ToBase64String(data);
        }

        private static DataProtectionScope Scope(bool isLocalProtect)
        {
            return isLocalProtect ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }
    }
}
