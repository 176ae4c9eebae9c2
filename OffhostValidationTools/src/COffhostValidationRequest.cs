/*
 * Pairs one offhost with the hv hosts to check against it, and is built only through the static
 * factories; TestRequest resolves both hosts by name through CHost.Get and always yields exactly
 * one hv host.
 */
using System.Collections.Generic;

using Cyleno.Backup.Core;
using Cyleno.Backup.ProxyProvider;

namespace OffhostValidationTools
{
    internal class COffhostValidationRequest
    {
        #region -= Fields =-

        private CHost _offhost;
        private List<CHost> _hvHosts;

        #endregion

        #region -= Constructors =-

        // Constructors
        private COffhostValidationRequest(CHost offhost, CHost[] hvHosts)
        {
            _offhost = offhost;
            // The list constructor copies the array, so later changes to the caller's array do not
            // reach the request; a null array throws here.
            _hvHosts = new List<CHost>(hvHosts);
        }

        #endregion

        #region -= Construction =-

        internal static COffhostValidationRequest CreateRequest(CHost offhost, CHost[] hvHosts)
        {
            return new COffhostValidationRequest(offhost, hvHosts);
        }
                             
        internal static COffhostValidationRequest TestRequest(string offhostName, string hvHostName)
        {
            var offhost = CHost.Get(offhostName);
                                                        
            var hvHosts = new List<CHost>();                                          

            var hvHost = CHost.Get(hvHostName);                      
            hvHosts.Add(hvHost);                                               

            return CreateRequest(offhost, hvHosts.ToArray());
        }

        #endregion
    }
}
