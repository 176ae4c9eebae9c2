namespace Cyleno.Backup.HVAPI
{
   /// <summary>
   /// Basic information about an object in Hyper-V world. ID is always a string. Display name can be empty
   /// </summary>
   public class CHVBaseInfo
   {
      private string _ID;
      private string _DisplayName;

      internal CHVBaseInfo(string id, string displayname)
      {
         _ID = id;
         _DisplayName = displayname;
      }

      public string ID
      {
         get
         {
            return _ID;
         }
      }

      public string DisplayName
      {
         get
         {
            return _DisplayName;
         }
      }
   }
}
