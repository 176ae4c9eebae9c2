using System;
using System.Text;

namespace Cyleno.Backup.HVAPI.Wrappers
{
    /// <summary>
    /// VMM query.
    /// </summary>
    public class CVmmQuery
    {
        /// <summary>
        /// VMM server name label.
        /// </summary>
        private const string VMM_SERVER_NAME_LABEL = "VMM_SERVER_NAME";

        /// <summary>
        /// Query.
        /// </summary>
        private string m_Query;

        /// <summary>
        /// The query text is stored as given; the VMM_SERVER_NAME placeholder is replaced only in
        /// Build.
        /// </summary>
        public CVmmQuery(string query)
        {
            m_Query = query;
        }

        public string RawQuery
        {
            get
            {
                return m_Query;
            }
        }

        /// <summary>
        /// The pipe is added with no spaces around it, for example "a" becomes "a|b".
        /// </summary>
        public void AddPipe(string pipeString)
        {
            m_Query += "|" + pipeString;
        }

        /// <summary>
        /// Creates query with VMM server name substitued.
        /// </summary>
        /// <param name="serverName">Name of server being substitued in query.</param>
        /// <returns>Query with server name substitued.</returns>
        public string Build(string serverName)
        {
            // Plain text replacement changes every occurrence of the label, including one inside a
            // user-supplied value.
            return m_Query.Replace(VMM_SERVER_NAME_LABEL, serverName);
        }

        /// <summary>
        /// Joins the queries with ";" into one script, so variables such as $cluster set by one
        /// query stay visible to the next; with no arguments the result is an empty query.
        /// </summary>
        public static CVmmQuery Merge( params CVmmQuery[] subQueries )
        {
            StringBuilder bldr = new StringBuilder();
            for( int i = 0; i < subQueries.Length; i++ )
            {
                if (i != 0)
                    bldr.Append(";");
                bldr.Append( subQueries[ i ].RawQuery );
            }
            return new CVmmQuery( bldr.ToString() );
        }
        
        /// <summary>
        /// Creates pipe query.
        /// </summary>
        /// <param name="query">Base query.</param>
        /// <param name="pipeQuery">Pipe query.</param>
        /// <returns>Pipe query instance.</returns>
        public static CVmmQuery CreatePipeQuery(string query, string pipeQuery)
        {
            // The server placeholder must come before the pipe so that it becomes a parameter of
            // the first cmdlet, for example 'Get-VM -VMMServer "VMM_SERVER_NAME" | Where {...}'.
            string queryString = query
                + string.Format(" -VMMServer \"{0}\"", VMM_SERVER_NAME_LABEL)
                + " | " + pipeQuery;
            return new CVmmQuery(queryString);
        }

        /// <summary>
        /// Creates command.
        /// </summary>
        /// <param name="query">Base command.</param>
        /// <returns>Command query.</returns>
        public static CVmmQuery CreateCommand(string query)
        {
            string queryString = query
                + string.Format(" -VMMServer \"{0}\"", VMM_SERVER_NAME_LABEL);
            return new CVmmQuery(queryString);
        }

        /// <summary>
        /// Generates query for getting vm property.
        /// </summary>
        /// <param name="vmmID">Vm identifier.</param>
        /// <param name="propName">Name of property.</param>
        /// <returns>Query for getting vm property.</returns>
        public static CVmmQuery GetVmPropQuery(Guid vmmID, string propName)
        {
            // The property is read from the parenthesised result, so the text is '(Get-Vm -ID
            // "<guid>" -VMMServer "VMM_SERVER_NAME").Name'.
            string queryString = string.Format(
                "(Get-Vm -ID \"{0}\" -VMMServer \"{1}\").{2}",
                    vmmID.ToString(), VMM_SERVER_NAME_LABEL, propName);
            return new CVmmQuery(queryString);
        }
    }
}
