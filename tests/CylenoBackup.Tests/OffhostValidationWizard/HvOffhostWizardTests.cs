/*
 * xUnit tests that click through the wizard as a user does, each passing the inventory below and a
 * script to CWizardDriver.Run, which runs the script while the wizard is open. Scripts reach the
 * wizard's private pages and controls by field name through CWizardDriver.Get. RunToSummary is the
 * shared path: open the source page, tick both hosts, wait for the run on the details page, then
 * go to the summary. The Collection attribute places the tests in one xUnit collection, so they
 * run one at a time; this matters because Run changes process-wide environment variables.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cyleno.Backup.UI;
using OffhostValidationTools.Ui.Controls;
using OffhostValidationTools.Ui.Wizard.Pages;
using Xunit;

namespace CylenoBackup.Tests.OffhostValidationWizard
{
    /// <summary>
    /// The wizard's pages, clicked through as a user does, over two stand-in hosts: "hvgood" passes the
    /// snapshot and import test, "hvsoft" has no hardware VSS provider.
    /// </summary>
    [Collection("OffhostValidation inventory")]
    public class HvOffhostWizardTests
    {
        /// <summary>
        /// These ids are substituted into the inventory as {0} and {1}.
        /// </summary>
        private const string Hw = "3a0b6f1e-5d8c-4a7e-9c21-7f40e2d1a001";
        private const string Sys = "b5946137-7b9f-4925-af80-51abd60b20d5";

        /// <summary>
        /// The host off is the proxy, with Hw covering every volume. hvgood has Hw on E:\, where
        /// its VM's files are. hvsoft has only a Sys provider of type System. Single quotes keep
        /// the XML attributes inside the verbatim string.
        /// </summary>
        private static readonly string Inventory = string.Format(@"<Inventory>
  <Host Name='off' Role='Proxy'><Provider Id='{0}' Name='HW' Type='Hardware' Volumes='*'/></Host>
  <Host Name='hvgood' Description='passes'><Provider Id='{0}' Name='HW' Type='Hardware' Volumes='E:\'/>
    <Volume MountPoint='E:\'/><Vm Id='vm1'><Files Path='E:\VMs\vm1'/></Vm></Host>
  <Host Name='hvsoft' Description='software only'><Provider Id='{1}' Name='SW' Type='System' Volumes='*'/>
    <Volume MountPoint='D:\'/><Vm Id='vm2'><Files Path='D:\VMs\vm2'/></Vm></Host>
  <Proxy Name='off' Host='off'/>
</Inventory>", Hw, Sys);

        [Fact]
        public void SourcePage_RefusesNextWithoutAHost()
        {
            CWizardDriver.Run(Inventory, driver =>
            {
                driver.NextTo("_wPageSource");

                // No host is ticked, so this Next should be refused.
                driver.Click("&Next >");

                Assert.Equal("_wPageSource", driver.CurrentPage.Name);
                // The closer timer recorded the refusal message and closed it, and the wizard
                // stayed on the source page.
                Assert.Equal(new[] { "[TBD] Not selected host" }, driver.Messages);
            });
        }

        [Fact]
        public void Run_OverTwoHosts_ReachesTheSummaryWithTheirResults()
        {
            CWizardDriver.Run(Inventory, driver =>
            {
                RunToSummary(driver);

                SummaryPage summary = CWizardDriver.Get<SummaryPage>(driver.Form, "_hvSummaryPage");
                // Rows are sorted by host name so the indexes below do not depend on the order in
                // which the page lists them.
                ListViewItem[] hosts = CWizardDriver.Get<ListView>(summary, "_listSummary").Items.Cast<ListViewItem>().OrderBy(i => i.Text).ToArray();
                Assert.Equal(new[] { "hvgood", "hvsoft" }, hosts.Select(i => i.Text));
                // The result column's status image: success, then warning.
                Assert.Equal(new[] { SImageLists.Success, SImageLists.Warning }, hosts.Select(i => CWizardDriver.Get<int>(i.SubItems[1].Tag, "Index")));
                // After sorting, hosts[1] is hvsoft, the host without a hardware provider.
                Assert.StartsWith("[TBD] Hardware vss provider was not found", hosts[1].SubItems[1].Text);
                Assert.Equal("Process executed with warning", CWizardDriver.Get<Label>(summary, "_lblResult").Text);

                // Shown again, the page still lists each host once.
                summary.UpdateView();
                Assert.Equal(2, CWizardDriver.Get<ListView>(summary, "_listSummary").Items.Count);
            });
        }

        [Fact]
        public void SummaryPage_WritesTheHtmlReportWithEachHost()
        {
            CWizardDriver.Run(Inventory, driver =>
            {
                RunToSummary(driver);

                // Because TEMP points at Dir during the run, the report is written there; Single
                // requires exactly one report file.
                string report = File.ReadAllText(Directory.GetFiles(driver.Dir, "Offhost Validation Report *.html").Single());
                Assert.Contains("Host hvgood", report);
                Assert.Contains("Host hvsoft", report);
                Assert.Contains("<b>off</b>", report);
            });
        }

        [Fact]
        public void LogSorter_UntaggedRowsCompareEqual()
        {
            // The sorter is loaded by name from the assembly containing SummaryPage and built with
            // the arguments 0 and true.
            IComparer sorter = (IComparer)Activator.CreateInstance(typeof(SummaryPage).Assembly.GetType("OffhostValidationTools.Ui.Helpers.CLogItemSorter"), 0, true);
            ListViewItem row = new ListViewItem("untagged");
            Assert.Equal(0, sorter.Compare(row, row));
            // Rows without tags compare as 0, whether they are the same row or different rows.
            Assert.Equal(0, sorter.Compare(row, new ListViewItem("untagged too")));
        }

        /// <summary>
        /// Ticks both hosts on the source page, runs the validation on the progress page and moves on.
        /// </summary>
        private static void RunToSummary(CWizardDriver driver)
        {
            driver.NextTo("_wPageSource");
            HvOffhostSourcePage source = CWizardDriver.Get<HvOffhostSourcePage>(driver.Form, "_hvOffhostServer");
            ListView hosts = CWizardDriver.Get<ListView>(CWizardDriver.Get<HvHostBrowserCtrl>(source, "_hvHostBrowserCtrl"), "_lvHosts");
            // Ticking every row selects both hvgood and hvsoft.
            foreach (ListViewItem item in hosts.Items)
                item.Checked = true;

            driver.Click("&Next >");
            Assert.Equal("_wPageDetails", driver.CurrentPage.Name);
            HvValidationToolsDetailsCtrl details = CWizardDriver.Get<HvValidationToolsDetailsCtrl>(driver.Form, "_hvDetailsPage");
            Label count = CWizardDriver.Get<Label>(details, "_lblHostsCounts");
            // The progress label becoming visible is taken as the run having ended; the pump waits
            // up to 60 s for it.
            driver.Pump(() => CWizardDriver.Get<Label>(details, "_lblProgress").Visible, 60000);
            Assert.Equal("2 of 2 Host(s)", count.Text);

            driver.Click("&Next >");
            Assert.Equal("_wPageSummary", driver.CurrentPage.Name);
            // No dialog may appear anywhere along this path.
            Assert.Empty(driver.Messages);
        }
    }
}
