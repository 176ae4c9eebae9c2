/*
 * Describes a VM's guest operating system from an object whose type is known only at run time,
 * reading its members through reflection. Refresh sets the enum fields to unknown and stops early
 * when the object is that type's static None or Unknown value. Otherwise it reads Version, Name,
 * Description and Architecture. The constructor calls Refresh, so reflection failures are logged
 * and then surface during construction.
 */
using System;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI.SCVMM
{
   public class CSVOperatingSystem
   {
      private object _OS;
      private Version _OSVersion;
      private string _Name;
      private string _Description;
      private EArchitecture _Architecture;
      private EWindowsEdition _WindowsEdition;
      private EProductType _ProductType;

      internal CSVOperatingSystem(object os)
      {
         _OS = os;
         Refresh();
      }

      public void Refresh()
      {
         try
         {
            // All three enums start as EUnknown, but only Architecture is read below, so
            // ProductType and WindowsEdition stay EUnknown after Refresh.
            _ProductType = EProductType.EUnknown;
            _WindowsEdition = EWindowsEdition.EUnknown;
            _Architecture = EArchitecture.EUnknown;

            if (IsNone())
            {
               Log.Message("No OS installed");
               // For None and Unknown, OSVersion, Name and Description are left unset.
               return;
            }

            if (IsUnknown())
            {
               Log.Message("Unknown OS installed");
               return;
            }

            _OSVersion = (Version)GetProperty("Version");
            _Name = (string)GetProperty("Name");
            _Description = (string)GetProperty("Description");
            // Architecture is read as text through ToString and then mapped; unrecognized text
            // yields EUnknown.
            _Architecture = ConvertArchitecture(GetProperty("Architecture").ToString());
   
            Log.Message("OS Name: {0}", _Name);
         }
         catch (Exception e)
         {
            Log.Exception(e);
            throw;
         }
      }

      public bool IsNone()
      {
         // == on two object references is reference equality, so this is true only when _OS is the
         // very instance held in its type's static None field.
         return _OS == GetStaticField("None");
      }

      public bool IsUnknown()
      {
         return _OS == GetStaticField("Unknown");
      }

      /// <summary>
      /// Exact, case-sensitive match: "amd64" gives EAMD64, while "AMD64" gives EUnknown.
      /// </summary>
      private EArchitecture ConvertArchitecture(string ArchString)
      {
         // values:
         //  x86
         //  amd64       
         Log.Message("Source architecture: {0}", ArchString);

         switch (ArchString)
         {
            case "x86":
               return EArchitecture.EX86;
            case "amd64":
               return EArchitecture.EAMD64;
            default:
               return EArchitecture.EUnknown;
         }
      }

      /// <summary>
      /// Maps product type names to EProductType; any other text gives EUnknown.
      /// </summary>
      private EProductType ConvertProductType(string ProductTypeString)
      {
         Log.Message("Source type: {0}", ProductTypeString);

         switch (ProductTypeString)
         {
            case "VER_NT_DOMAIN_CONTROLLER":
               return EProductType.EDomainController;
            case "VER_NT_SERVER":
               return EProductType.EServer;
            case "VER_NT_WORKSTATION":
               return EProductType.EWorkstation;
            default:
               return EProductType.EUnknown;
         }
      }

      /// <summary>
      /// Same pattern for edition names: exact match, with anything else mapped to EUnknown.
      /// </summary>
      private EWindowsEdition ConvertWindowsEdition(string EditionString)
      {
         Log.Message("Source edition: {0}", EditionString);

         switch (EditionString)
         {
            case "Datacenter":
               return EWindowsEdition.EDatacenter;
            case "Enterprise":
               return EWindowsEdition.EEnterprise;
            case "SmallBusiness":
               return EWindowsEdition.ESmallBusiness;
            case "Standard":
               return EWindowsEdition.EStandard;
            case "Web":
               return EWindowsEdition.EWeb;
            default:
               return EWindowsEdition.EUnknown;
         }
      }

      /// <summary>
      /// Late-bound read of a public instance property; InvokeMember throws if the runtime type of
      /// _OS has no such property.
      /// </summary>
      private object GetProperty(string PropName)
      {
         return _OS.GetType().InvokeMember(PropName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance, null, _OS, null);
      }

      /// <summary>
      /// Reads a public static field of the runtime type of _OS; the target instance is ignored for
      /// static members.
      /// </summary>
      private object GetStaticField(string PropName)
      {
         return _OS.GetType().InvokeMember(PropName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Static, null, _OS, null);
      }

      public Version OSVersion
      {
         get { return _OSVersion; }
      }

      public string Name
      {
         get { return _Name; }
      }

      public string Description
      {
         get { return _Description; }
      }

      public EArchitecture Architecture
      {
         get { return _Architecture; }
      }
        
      public EWindowsEdition WindowsEdition
      {
         get { return _WindowsEdition; }
      }
        
      public EProductType ProductType 
      {
         get { return _ProductType; }
      }
   }
}
