/*
 * Wraps a job listing reply; the constructor throws the reply's failure before any wrapper exists,
 * so a failed reply never yields an object.
 */
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// Wraps a getServerJobInfo reply: one job element per job that the server manages.
    /// </summary>
    public class CHpServerJobsInfo
    {
        private readonly CHpCliqResponseContainer _resp;

        internal CHpServerJobsInfo(CHpCliqResponseContainer resp)
        {
            resp.CheckExc();
            _resp = resp;
        }

        public CHpJobInfo[] Jobs
        {
            get
            {
                List<CHpJobInfo> jobs = new List<CHpJobInfo>();
                // Each read of Jobs builds new wrappers over the job elements of the reply, so
                // callers that loop should keep the array.
                foreach (XmlNode node in CXmlHelper.FindChildNodesByName(_resp.ResponseNode, "job"))
                    jobs.Add(new CHpJobInfo(node));
                return jobs.ToArray();
            }
        }
    }
}
