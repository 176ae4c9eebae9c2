/*
 * Holds the fixed settings used to reach a Hyper-V root server: host type, host name, credentials
 * and root server kind, all set once by the constructor. Equals and GetHashCode read the same
 * fields (type, host name and each credential member), so equal instances always hash alike and
 * the class can key a dictionary. RootServerType is left out of both, so two instances differing
 * only in it count as the same key.
 */
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.HVAPI.SCVMM;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.HVAPI
{
    //Container for a data we use to ask SCVMM about VM or data storage attributes
    public class CHvConnectionInfo
    {
        private readonly CDBHost.EType _Type;
        public CDBHost.EType Type
        {
            get { return _Type; }
        }

        private readonly string _HostName;
        public string HostName
        {
            get { return _HostName; }
        }

        private readonly CCredentials _Creds;
        public CCredentials Creds
        {
            get { return _Creds; }
        }

        private readonly HvRootServerTypes m_rootServerType;
        public HvRootServerTypes RootServerType
        {
            get { return m_rootServerType; }
        }

        public CHvConnectionInfo(CDBHost.EType type, string hostname, CCredentials creds, HvRootServerTypes rootServerType)
        {
            _HostName = hostname;
            _Creds = creds;
            _Type = type;
            m_rootServerType = rootServerType;
        }

        /// <summary>
        /// Equal when type, host name and credentials match: the fields that GetHashCode reads.
        /// </summary>
        public override bool Equals(object obj)
        {
            CHvConnectionInfo other = obj as CHvConnectionInfo;
            // The as cast yields null for a null argument or another type, so both compare unequal
            // instead of throwing.
            return other != null && _Type == other._Type && _HostName == other._HostName && CredsEqual(_Creds, other._Creds);
        }

        public override int GetHashCode()
        {
            // hash credentials separatelly 
            int credsHash = ComputeCredsHash();
            // Integer addition here is unchecked by default, so a large sum wraps instead of
            // throwing, and the order of the three parts does not change the result.
            return credsHash + _HostName.GetHashCode() + _Type.GetHashCode();
        }

        private static HvRootServerTypes GetRootServerType(CDBHost.EType type)
        {
            switch (type)
            {
                case CDBHost.EType.ScvmmServer:
                    return HvRootServerTypes.Scvmm;
                case CDBHost.EType.HypervCluster:
                    return HvRootServerTypes.IndependentCluster;
                case CDBHost.EType.HypervServer:
                    return HvRootServerTypes.StandaloneHost;
                default:
                    throw new CAppException("Unexpected root server type [{0}]", type );                    
            }
        }

        private int ComputeCredsHash()
        {
            // Null credentials hash to 0, in step with CredsEqual, which treats two null
            // credential sets as equal.
            if (_Creds == null)
                return 0;

            return _Creds.UserName.GetHashCode() + _Creds.EncryptedPassword.GetHashCode() +
                   _Creds.CurrentUser.GetHashCode() + _Creds.IsLocalProtect.GetHashCode();
        }

        private static bool CredsEqual(CCredentials left, CCredentials right)
        {
            // Both null gives true; exactly one null gives false.
            if (left == null || right == null)
                return left == right;

            return left.UserName == right.UserName && left.EncryptedPassword == right.EncryptedPassword &&
                   left.CurrentUser == right.CurrentUser && left.IsLocalProtect == right.IsLocalProtect;
        }

        public override string ToString()
        {
            // Credentials are left out of the text, so this string carries no user name or
            // password.
            return string.Format("RootServerType: [{0}], Host: [{1}]", m_rootServerType, _HostName);
        }
    }
}
