/*
 * Holds the wizard's state across its pages: the chosen offhost, the hosts picked in the browser
 * and, after validation, the report and its serialized summary. It implements the three controller
 * interfaces that the pages are given.
 */
using System.Collections.Generic;
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Infrastructure;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class CHvValidateWizardController : IHvValidateHostsController, IHvDetailsController, IHvValidateSummaryController
    {
        /// <summary>
        /// Keyed by IHvItem.Id; adding an item whose id is already present replaces the earlier
        /// one.
        /// </summary>
        private readonly Dictionary<string, IHvItem> _hvHosts;
        private CHost _offhost;
        private string _summary;
        private COffhostValidationXmlReport _report;

        public CHvValidateWizardController()
        {
            _hvHosts = new Dictionary<string, IHvItem>();
        }

        /// <summary>
        /// Builds a new array on every call by resolving each stored item's Name with CHost.Get, so
        /// SelectedHvHosts and Submissions reflect the current selection; the order follows
        /// dictionary enumeration.
        /// </summary>
        private CHost[] GetSelectedHvHosts()
        {
            var hosts = new List<CHost>();
            foreach (var item in _hvHosts.Values)
            {
                var host = CHost.Get(item.Name);
                hosts.Add(host);
            }
            return hosts.ToArray();
        }

        private CHvValidateSubmission GetSubmissions()
        {
            return new CHvValidateSubmission(_offhost, GetSelectedHvHosts());
        }

        public CHvProxy[] GetOffhosts()
        {
            return CHvProxy.GetAllOffhost();
        }

        public IHvItem[] GetHvHosts()
        {
            var hierarchyHelper = new CHvHierarchyHelper();
            return hierarchyHelper.DrillDownToHost();
        }

        public void AddHvHost(IHvItem item)
        {
            _hvHosts[item.Id] = item;
        }

        public void RemoveHost(IHvItem item)
        {
            if (_hvHosts.ContainsKey(item.Id))
                _hvHosts.Remove(item.Id);
        }

        public CHost SelectedOffhost
        {
            get { return _offhost; }
            set { _offhost = value; }
        }

        public CHost[] SelectedHvHosts
        {
            get { return GetSelectedHvHosts(); }
        }

        public string Summary
        {
            get { return _summary; }
        }

        public COffhostValidationXmlReport Report
        {
            get { return _report; }
        }

        public CHvValidateSubmission Submissions
        {
            get { return GetSubmissions(); }
        }

        /// <summary>
        /// Summary and Report stay null until this runs, and the summary page reads both.
        /// </summary>
        public void SetResult(COffhostValidationXmlReport report)
        {
            _summary = report.Serial();
            _report = report;
        }
    }
}
