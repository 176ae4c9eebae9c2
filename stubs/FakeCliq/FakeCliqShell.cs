// Stand-in for the HP SAN's CLIQ command shell (the array itself can't be had here). sshd runs it as the forced
// command of the stand-in user: it prints the CLIQ> prompt, reads "cmd name=value ... output=Xml" lines, answers
// each with a <gauche> reply and keeps the array's state in the XML data file named by its first argument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Cyleno.Stubs.FakeCliq
{
    /// <summary>
    /// A failed command: the CLIQ result code, its name and its text.
    /// </summary>
    class CCliqError : Exception
    {
        public readonly int Code;
        public readonly string CodeName;

        public CCliqError(int code, string codeName, string format, params object[] args)
            : base(string.Format(format, args))
        {
            Code = code;
            CodeName = codeName;
        }
    }

    static class CFakeCliqShell
    {
        private const string PROMPT = "CLIQ>";
        private static readonly Regex _paramRegex = new Regex("(\\w+)=(?:\"([^\"]*)\"|(\\S+))");
        private static readonly string[] _confirmedCmds = { "createSnapshot", "deleteSnapshot", "deleteVolume" };
        private static Stream _out;
        private static Stream _in;

        static int Main(string[] args)
        {
            string dataPath = args[0];
            _out = Console.OpenStandardOutput();
            _in = Console.OpenStandardInput();
            Write("CLIQ command shell (stand-in)\r\n\r\n" + PROMPT);

            string line;
            while (null != (line = ReadLine()))
            {
                if (0 == line.Trim().Length)
                    continue;

                string verb = line.Trim().Split(' ')[0];
                var pars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match m in _paramRegex.Matches(line))
                    pars[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;

                // The device asks to confirm these; the client answers with a "y" line that gets no reply.
                if (_confirmedCmds.Contains(verb, StringComparer.OrdinalIgnoreCase))
                    ReadConfirmation();

                Write(Run(dataPath, verb, pars) + "\r\n" + PROMPT);
            }
            return 0;
        }

        private static string Run(string dataPath, string verb, Dictionary<string, string> pars)
        {
            var reply = new XmlDocument();
            XmlElement response = reply.CreateElement("response");
            reply.AppendChild(reply.CreateElement("gauche")).AppendChild(response);
            reply.DocumentElement.SetAttribute("version", "1.0");
            int code = 0;
            string codeName = "CliqSuccess", text = "Operation succeeded.";
            try
            {
                using (new CStateLock(dataPath))
                {
                    var state = new XmlDocument();
                    state.Load(dataPath);
                    List<XmlElement> payload;
                    if (new CFakeArray(state, pars).Execute(verb, out payload))
                        Save(state, dataPath);

                    string depth;
                    pars.TryGetValue("searchDepth", out depth);
                    foreach (XmlElement node in payload)
                        response.AppendChild(Trim((XmlElement)reply.ImportNode(node, true), depth == null ? int.MaxValue : int.Parse(depth)));
                }
            }
            catch (CCliqError err)
            {
                code = err.Code;
                codeName = err.CodeName;
                text = err.Message;
            }
            response.SetAttribute("result", code.ToString());
            response.SetAttribute("name", codeName);
            response.SetAttribute("description", text);
            response.SetAttribute("processingTime", "1");
            return reply.OuterXml;
        }

        /// <summary>
        /// Keeps <paramref name="depth"/> levels of elements, the node itself being the first.
        /// </summary>
        private static XmlElement Trim(XmlElement node, int depth)
        {
            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>().ToList())
            {
                if (depth <= 1)
                    node.RemoveChild(child);
                else
                    Trim(child, depth - 1);
            }
            return node;
        }

        private static void Save(XmlDocument state, string dataPath)
        {
            string tmp = dataPath + ".tmp";
            state.Save(tmp);
            File.Copy(tmp, dataPath, true);
            File.Delete(tmp);
        }

        private static void ReadConfirmation()
        {
            string answer;
            while (null != (answer = ReadLine()) && 0 == answer.Trim().Length)
            {
            }
        }

        /// <summary>
        /// One line of input; CR, LF and CR LF all end a line. Null at the end of input.
        /// </summary>
        private static string ReadLine()
        {
            var bytes = new List<byte>();
            int b;
            while (-1 != (b = _in.ReadByte()))
            {
                if ('\n' == b || '\r' == b)
                    return Encoding.UTF8.GetString(bytes.ToArray());
                bytes.Add((byte)b);
            }
            return 0 == bytes.Count ? null : Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            _out.Write(bytes, 0, bytes.Length);
            _out.Flush();
        }
    }

    /// <summary>
    /// Holds the state file for one command: a lock file beside it, created exclusively, keeps other sessions out.
    /// </summary>
    class CStateLock : IDisposable
    {
        private readonly string _lockPath;

        public CStateLock(string dataPath)
        {
            _lockPath = dataPath + ".lock";
            for (int i = 0; ; ++i)
            {
                try
                {
                    File.Open(_lockPath, FileMode.CreateNew).Dispose();
                    return;
                }
                catch (IOException)
                {
                    // A lock left by a killed session is taken over after 10 s.
                    if (199 == i % 200)
                        File.Delete(_lockPath);
                    Thread.Sleep(50);
                }
            }
        }

        public void Dispose()
        {
            File.Delete(_lockPath);
        }
    }
}
