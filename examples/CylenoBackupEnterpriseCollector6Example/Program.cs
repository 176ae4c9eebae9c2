/*
 * A console program that drives a backup server through the enterprise collector, talking to it as
 * version 6.5. It opens a session, lists the jobs, starts the first one and stops the run it
 * started. It then exports the rows of one table changed between two USNs, plus the deleted object
 * IDs. The feeder is disposed, then the exporter and the session are closed, in the reverse order
 * of opening.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using Cyleno.Backup.EnterpriseCollector._65;
using Cyleno.Backup.EnterpriseCollector.Common;

// Drives the backup server stand-in (stubs/CylenoBackupServerStub) through the enterprise collector:
// usage: CylenoBackupEnterpriseCollector6Example.exe [host] [port] [user] [password]
internal static class Program
{
    private static void Main(string[] args)
    {
        string host = args.Length > 0 ? args[0] : "localhost";
        // A port argument that is not a number makes int.Parse throw before anything connects.
        int port = args.Length > 1 ? int.Parse(args[1]) : 9392;
        var creds = new NetworkCredential(args.Length > 2 ? args[2] : @"LAB\backupadmin", args.Length > 3 ? args[3] : "Backup#2026");

        IVbSrvService service = CVbSrvServiceProxy.Create("example", host, port, creds, new Version(6, 5));
        Console.WriteLine("Server version: {0}", service.GetSrvVersion());
        IVbSrvSession session = service.OpenSession();
        Console.WriteLine("Session: {0}", session.SessionUID);

        IVbSrvJobManagementService jobs = session.GetJobManagementService();
        var jobList = (Dictionary<Guid, string>)jobs.GetJobs();
        foreach (KeyValuePair<Guid, string> job in jobList)
            Console.WriteLine("Job {0}  {1}", job.Key, job.Value);
        // First() throws when the server reports no jobs.
        Guid jobId = jobList.First().Key;
        // StartJob returns the ID of the new run; that ID, not the job ID, is what StopSession
        // takes.
        Guid sessionId = jobs.StartJob(jobId);
        Console.WriteLine("Started [{0}], session {1}", jobList[jobId], sessionId);
        jobs.StopSession(sessionId);
        Console.WriteLine("Stopped session {0}", sessionId);

        IVbSrvDbExporter exporter = session.CreateDbExporter();
        ulong highest = exporter.HighestUsn;
        Console.WriteLine("Database {0}, highest USN {1}, UTC offset {2}", exporter.DbInstanceUid, highest, exporter.UtcOffset);
        // Asks for rows of the table whose USN lies from 100 to the server's current highest USN,
        // read just above, with three columns plus one display column.
        IVbSrvDbTableExporter feeder = exporter.GetTableDataFeeder("BObjects", new[] { "id", "name", "usn" }, new[] { "display_name" }, 100, highest);
        DataTable rows = feeder.GetUpdatedOrChangedData();
        Console.WriteLine("BObjects rows with USN 100..{0}:", highest);
        foreach (DataRow row in rows.Rows)
            Console.WriteLine("  {0}  {1,-8} usn {2}  {3}", row["id"], row["name"], row["usn"], row["display_name"]);
        foreach (Guid deleted in feeder.GetDeletedObjects())
            Console.WriteLine("  deleted {0}", deleted);
        ((IDisposable)feeder).Dispose();
        exporter.Close();
        session.Close();
        Console.WriteLine("Session closed");
    }
}
