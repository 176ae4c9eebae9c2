/*
 * Checks that Log, once pointed at a file by NewFileLog, writes formatted messages, keeps a format
 * string that has too few arguments, and starts its text with a bracketed dotted date.
 */
using System.IO;
using Cyleno.Backup.Common;
using Xunit;

namespace CylenoBackup.Tests.Common
{
    public class CLogTests
    {
        [Fact]
        public void NewFileLog_WritesTimestampedLines_AndFormatsSafely()
        {
            string path = Path.Combine(Path.GetTempPath(), "cyleno-log-test.log");
            Log.NewFileLog(path);
            Log.Message("Value {0}", 42);
            // Two placeholders get one argument: the assertion below expects the format text kept
            // as it is with the argument after it, not a FormatException.
            Log.Warning("Braces {0} {1}", "one");
            // Tests of other parts log at the same time: read without keeping them from writing.
            string text;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            Assert.Contains("Value 42", text);
            Assert.Contains("Braces {0} {1} one", text);
            Assert.Matches(@"^\[\d\d\.\d\d\.\d{4} ", text);
        }
    }
}
