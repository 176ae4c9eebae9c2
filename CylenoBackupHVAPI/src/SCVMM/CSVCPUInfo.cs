/*
 * Holds CPU figures that the constructor copies once from a PowerShell object's property
 * collection; the getters only return these stored values.
 */
using System;
using System.Management.Automation;

namespace Cyleno.Backup.HVAPI.SCVMM
{
   public class CSVCPUInfo
   {
      private UInt16 _PhysicalCPUCount;
      private UInt16 _LogicalCPUCount;
      private UInt32 _CPUSpeed;
      private string _CPUManufacturer;
      private UInt32 _CPUArchitecture;
      private string _CPUFamily;
      private byte _CPUUtilization;

      /// <summary>
      /// Each line unboxes a property value to an exact type. A value boxed as a different numeric
      /// type throws InvalidCastException, and a null value cast to a value type throws
      /// NullReferenceException, so any mismatch aborts construction.
      /// </summary>
      internal CSVCPUInfo(PSMemberInfoCollection<PSPropertyInfo> Props)
      {
         _PhysicalCPUCount = (UInt16)Props["PhysicalCPUCount"].Value;
         _LogicalCPUCount = (UInt16)Props["LogicalCPUCount"].Value;
         _CPUSpeed = (UInt32)Props["CPUSpeed"].Value;
         _CPUManufacturer = (string)Props["CPUManufacturer"].Value;
         _CPUArchitecture = (UInt32)Props["CPUArchitecture"].Value;
         _CPUFamily = (string)Props["CPUFamily"].Value;
         _CPUUtilization = (byte)Props["CpuUtilization"].Value;
      }

      public UInt16 PhysicalCPUCount
      {
         get { return _PhysicalCPUCount; }
      }

      public UInt16 LogicalCPUCount
      {
         get { return _LogicalCPUCount; }
      }

      public UInt32 CPUSpeed
      {
         get { return _CPUSpeed; }
      }

      public string CPUManufacturer
      {
         get { return _CPUManufacturer; }
      }

      public UInt32 CPUArchitecture
      {
         get { return _CPUArchitecture; }
      }

      public string CPUFamily
      {
         get { return _CPUFamily; }
      }

      public byte CPUUtilization
      {
         get { return _CPUUtilization; }
      }
        
   }
}
