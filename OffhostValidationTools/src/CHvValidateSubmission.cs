/*
 * Drives a validation run over a list of Hv hosts against one offhost and collects the results in
 * an XML report. Process walks the hosts in order, checking a cancel flag before each one, and
 * hands each host to ProcessHost. ProcessHost raises a start event, adds a result node for the
 * host, runs the validator and raises a finished event. The constructor creates the report and
 * task log, which every host then shares.
 */
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Components.TasksFramework;
using Cyleno.Backup.Common;
using System;
using System.Threading;
using System.Collections.Generic;
using OffhostValidationTools.Ui.Helpers;

namespace OffhostValidationTools
{
   /// <summary>
   /// Carries the host's name and the number of hosts finished at the moment the event was raised.
   /// </summary>
   public sealed class CHostValidationEventArgs : EventArgs
   {
      public readonly int Count;
      public readonly string Name;

      public CHostValidationEventArgs(int count, string name)
      {
         Count = count;
         Name = name;
      }

   }
  
   public class CHvValidateSubmission : ISubmission
   {
      private CSubmissionResult _result;
      private readonly CHost _offhost;
      private readonly CHost[] _hvHosts;
      private int _countHost;
      private readonly CToolTaskLog _toolTaskLog;
      private readonly COffhostValidationXmlReport _xmlReport;
      /// <summary>
      /// A 64-bit value accessed through Interlocked, so Cancel can be called from a thread other
      /// than the one running Process; 1 means canceled.
      /// </summary>
      private Int64 _isCanceled;

      public event EventHandler<CHostValidationEventArgs> HostValidated;
      public event EventHandler<CHostValidationEventArgs> HostStartValidate;

      public void OnHostStartValidate(CHostValidationEventArgs e)
      {
         EventHandler<CHostValidationEventArgs> started = HostStartValidate;
         if (started != null)
            started(this, e);
      }

      public void OnHostValidated (string name)
      {
         EventHandler<CHostValidationEventArgs> validated = HostValidated;
         if (validated != null)
            validated(this, new CHostValidationEventArgs(_countHost, name));
      }

      public CHost[] HvHosts
      {
         get { return _hvHosts; }
      }

      public CHost Offhost
      {
         get { return _offhost; }
      }

      public CTaskLog TaskLog
      {
         get { return _toolTaskLog.TaskLog; }
      }

      public string SerialXmlReport
      {
         get { return _xmlReport.Serial(); }
      }

      internal COffhostValidationXmlReport XmlReport
      {
         get { return _xmlReport; }
      }

      public CHvValidateSubmission(CHost offhost, CHost[] hvHosts)
      {
         _toolTaskLog = new CToolTaskLog();
         _offhost = offhost;
         _hvHosts = hvHosts;
         _xmlReport = new COffhostValidationXmlReport();
         _xmlReport.AddOffhost(offhost);
	      _isCanceled = 0;
      }

      public void Cancel ()
      {
         Interlocked.Exchange(ref _isCanceled, 1);
      }

      private bool IsCanceled
      {
         get
         {
            return Interlocked.Read(ref _isCanceled) == 1;
         }
      }

      public void ProcessHost (CHost offhost, CHost hvHost)
      {
         // The start event carries the count before this host is counted: for the first host it
         // reports 0, and the matching finished event reports 1.
         OnHostStartValidate(new CHostValidationEventArgs(_countHost, hvHost.Name));
         CHostValidationXmlResult hostResult = _xmlReport.AddHost(hvHost);
         // ValidateSafe handles its own failures, so one bad host does not stop the loop over the
         // others.
         CHvHostValidator.ValidateSafe(offhost, hvHost, _toolTaskLog, hostResult);

         _countHost ++;
         OnHostValidated(hvHost.Name);
      }

      public void Process()
      {
         try
         {
            LogParams();
            _toolTaskLog.AddSucceeded("[TBD] Start validation.");

            foreach (CHost hvHost in _hvHosts)
            {
               // Cancellation is checked only between hosts, so a host already in progress runs to
               // the end first.
               if (IsCanceled)
               {
                  ToolLog.Warning("Validation was canceled.");
                  _toolTaskLog.AddWarning("[TBD] Validation was canceled.");
                  return;
               }

               ProcessHost(_offhost, hvHost);
            }

            _toolTaskLog.AddSucceeded("[TBD] Validation was finished.");
         }
         catch (Exception e)
         {
            _toolTaskLog.AddFailed(e);
         }
      }

      private void LogParams()
      {
         string hosts = "";
         foreach (CHost host in _hvHosts)
            hosts += String.Format(", '{0}'", host.Name);

         // Each host adds a leading separator, so hosts 'A' and 'B' give ", 'A', 'B'", trimmed
         // here to "'A', 'B'"; with no hosts the string stays empty.
         if (hosts.StartsWith(", "))
            hosts = hosts.Remove(0, 2);

         ToolLog.Message("------------------------------------------------------------------");
         ToolLog.Message("Start offhost validation. Offhost '{0}'. Hosts: {1}", _offhost.Name, hosts);
      }

      public void Skip()
      {
      }
      
      public void SetResult(CSubmissionResult result)
      {
         _result = result;
      }
      
      public CSubmissionResult Result
      {
         get { return _result; }
      }
   }
}
