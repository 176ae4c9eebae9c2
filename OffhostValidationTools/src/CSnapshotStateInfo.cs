/*
 * Holds a snapshot's state, from starting through running to succeeded or failed, together with an
 * error message; both are set at construction and only read afterwards.
 */
namespace OffhostValidationTools
{
   public class CSnapshotStateInfo
   {
      public enum EState
      {
         STARTING = 0,
         RUNNING = 1,
         SUCCEEDED = 2,
         FAILED = 3,
      }

      private EState _state;
      private string _errMsg;

      public CSnapshotStateInfo(EState state, string errMsg)
      {
         _state = state;
         _errMsg = errMsg;
      }

      public EState State
      {
         get {return _state;}
      }

      public string ErrMsg
      {
         get { return _errMsg; }
      }
   }
}
