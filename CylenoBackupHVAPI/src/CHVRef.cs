/*
 * Converts between the colon-separated hvref text form and a typed reference that holds an entity
 * type, a host name and an optional item GUID. The string constructor parses and validates the
 * text. The typed constructors build the same state directly. Parsing the output of ToString gives
 * back the same type, host and item. Types fall into two groups: host-only types use three parts
 * and host-and-item types use four, and the constructors and ToString branch on IsHostType and
 * IsHostAndItemType. String2Type and Type2String map the type token in both directions.
 */
using System;
using System.Runtime.InteropServices;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI
{
   public class CHVRef
   {
      /// <summary>
      /// First token of every hvref string; ToString writes it back as the prefix.
      /// </summary>
      private const string HVRefPrefix = "hvref";
      private HvEntityTypes _Type;
      private string _HostName;
      /// <summary>
      /// Set only for host-and-item types; for host-only types it keeps its default value, and
      /// AreEquals still compares it.
      /// </summary>
      private Guid _ItemID;

      // hvref -> object
      internal CHVRef(string hvref)
      {
         Log.Message("CHVRef: {0}", hvref);

         // hvref:HVVM:hostname_or_ip:vm_guid
         string[] items = hvref.Split(':');
         // The split has no limit, so a valid ref has exactly three or four parts; with fewer than
         // two there is no room for the prefix and type token.
         if (items.Length < 2)
         {
            throw new Exception(string.Format("Bad HVREF format. {0}", hvref));
         }
         if (items[0] != HVRefPrefix)
         {
            throw new Exception(string.Format("Bad HVREF format. {0}", hvref));
         }

         // String2Type throws on an unknown token, so a bad type fails here before any length
         // check. For example, "hvref:HVHost:srv1" gives three parts and type Host, and
         // "hvref:HVVM:srv1:<guid>" gives four parts and type Vm.
         _Type = String2Type(items[1]);
         if (IsHostType(_Type))
         {
            if (items.Length != 3)
            {
               throw new Exception(string.Format("Bad HVREF format. {0}", hvref));
            }
            _HostName = items[2];
         }
         else if (IsHostAndItemType(_Type))
         {
            if (items.Length != 4)
            {
               throw new Exception(string.Format("Bad HVREF format. {0}", hvref));
            }
            _HostName = items[2];
            // The Guid constructor throws a FormatException if the fourth part is not a GUID.
            _ItemID = new Guid(items[3]);
         }
         else
         {
            throw new Exception(string.Format("Bad HVREF format. {0}", hvref));
         }

      }

      // object -> hvref
      internal CHVRef(HvEntityTypes type, string host)
      {
         Log.Message("CHVRef: {0}, {1}", type, host);

         // Accepts only host-only types; passing Vm, for instance, throws, because a Vm ref also
         // needs an item ID.
         if (IsHostType(type))
         {
            _Type = type;
            _HostName = host;
         }
         else
         {
            throw new Exception("Bad hvref type");
         }
      }

      /// <summary>
      /// Runs the text through String2Type first, so an unknown type string throws before the group
      /// check.
      /// </summary>
      internal CHVRef(string type, string host)
         : this(String2Type(type), host)
      {
      }

      internal CHVRef(HvEntityTypes type, string host, string item)
      {
         Log.Message("CHVRef: {0}, {1}, {2}", type, host, item);

         // Counterpart of the host-only constructor for types that need an item; item must parse
         // as a GUID.
         if (IsHostAndItemType(type))
         {
            _Type = type;
            _HostName = host;
            _ItemID = new Guid(item);
         }
         else
         {
            throw new Exception("Bad hvref type");
         }
      }

      public CHVRef(string type, string host, string item)
         : this(String2Type(type), host, item)
      {
      }

      /// <summary>
      /// Returns false only for the three VM types Vm, FoVm and ScVmmVm; every other type,
      /// including hosts, clusters, host groups and servers, counts as a container.
      /// </summary>
      public bool IsContainerRef()
      {
         if (HvEntityTypes.Vm == _Type)
         {
            return false;
         }
         else if (HvEntityTypes.FoVm == _Type)
         {
            return false;
         }
         else if (HvEntityTypes.ScVmmVm == _Type)
         {
            return false;
         }
         return true;
      }


      /// <summary>
      /// Exact, case-sensitive match on the token used in hvref strings; any other text throws.
      /// </summary>
      public static HvEntityTypes String2Type(string type)
      {
         switch (type)
         {
            case "HVHost":
               return HvEntityTypes.Host;
            case "HVVM":
               return HvEntityTypes.Vm;
            case "FOCluster":
               return HvEntityTypes.FoCluster;
            case "FOHVVM":
               return HvEntityTypes.FoVm;
            case "SVCluster":
               return HvEntityTypes.ScVmmCluster;
            case "SVHostGroup":
               return HvEntityTypes.ScVmmHostGroup;
            case "SVHost":
               return HvEntityTypes.ScVmmHost;
            case "SVServer":
               return HvEntityTypes.ScVmmServer;
            case "SVVM":
               return HvEntityTypes.ScVmmVm;
            default:
               throw new Exception(string.Format("Bad hvref type. {0}", type));
         }
      }

      /// <summary>
      /// Inverse of String2Type; the two switches must stay in step, or a parsed ref will not print
      /// back to the same token.
      /// </summary>
      public static string Type2String(HvEntityTypes type)
      {
         switch (type)
         {
            case HvEntityTypes.FoCluster:
               return "FOCluster";
            case HvEntityTypes.FoVm:
               return "FOHVVM";
            case HvEntityTypes.Host:
               return "HVHost";
            case HvEntityTypes.Vm:
               return "HVVM";
            case HvEntityTypes.ScVmmCluster:
               return "SVCluster";
            case HvEntityTypes.ScVmmHost:
               return "SVHost";
            case HvEntityTypes.ScVmmHostGroup:
               return "SVHostGroup";
            case HvEntityTypes.ScVmmServer:
               return "SVServer";
            case HvEntityTypes.ScVmmVm:
               return "SVVM";
            default:
               throw new Exception(string.Format("Unknown hvref type. {0}({1})", type.ToString(), (int)type));
         }
      }

      /// <summary>
      /// Writes the three- or four-part form that the string constructor accepts; the item GUID is
      /// printed in its default hyphenated form.
      /// </summary>
      public override string ToString()
      {
         if (IsHostType(_Type))
         {
            return string.Format("{0}:{1}:{2}", HVRefPrefix, Type2String(_Type), _HostName);
         }
         else if (IsHostAndItemType(_Type))
         {
            return string.Format("{0}:{1}:{2}:{3}", HVRefPrefix, Type2String(_Type), _HostName, _ItemID);
         }
         else
         {
            throw new Exception(string.Format("Bad HVREF type. {0}", _Type));
         }
      }

      /// <summary>
      /// Host-only types are FoCluster, Host and ScVmmServer.
      /// </summary>
      private bool IsHostType(HvEntityTypes type)
      {
         if ((type == HvEntityTypes.FoCluster) || (type == HvEntityTypes.Host) || 
            (type == HvEntityTypes.ScVmmServer))
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// These types need a host plus an item GUID; SCVMM clusters, hosts and host groups belong
      /// here, so they are addressed by server name plus object ID.
      /// </summary>
      private bool IsHostAndItemType(HvEntityTypes type)
      {
         if((type == HvEntityTypes.Vm) || (type == HvEntityTypes.FoVm) || 
            (type == HvEntityTypes.ScVmmCluster) || (type == HvEntityTypes.ScVmmHost) || 
            (type == HvEntityTypes.ScVmmHostGroup) || (type == HvEntityTypes.ScVmmVm))
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// The setter changes the type without any group check; ToString then formats by the group of
      /// the new type.
      /// </summary>
      public HvEntityTypes Type
      {
         get { return _Type; }
         set { _Type = value; }
      }

      public string HostName
      {
         get { return _HostName; }
         set { _HostName = value; }
      }

      public string ItemID
      {
         get { return _ItemID.ToString(); }
      }

      /// <summary>
      /// Compares field by field; host names use ordinal, case-sensitive string equality.
      /// </summary>
      public static bool AreEquals(CHVRef ref1, CHVRef ref2)
      {
         if ((ref1._Type == ref2._Type) && (ref1._ItemID == ref2._ItemID) && (ref1._HostName == ref2._HostName))
         {
            return true;
         }
         return false;
      }
   }
}
