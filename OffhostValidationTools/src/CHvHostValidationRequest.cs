/*
 * Holds a read-only pairing of an Hv host with the offhost it is validated against; the internal
 * constructor sets both, and getters expose them.
 */
using Cyleno.Backup.Core;

namespace OffhostValidationTools
{
   public class CHvHostValidationRequest
   {
      private CHost _hvHost;
      private CHost _offhost;

      internal CHvHostValidationRequest(CHost hvHost, CHost offhost)
      {
         _hvHost = hvHost;
         _offhost = offhost;
      }

      public CHost HvHost
      {
         get { return _hvHost; }
      }

      public CHost Offhost
      {
         get { return _offhost; }
      }
   }
}
