/*
 * Final wizard page that shows the validation outcome. UpdateView takes the host results from the
 * controller's report and sets the header icon and text from the worst host status. It then fills
 * one list row per host, with a status icon and details in the Result column, saves an HTML report
 * for the link to open and starts a timer that drives the list tooltip. Init must set the
 * controller, and the controller must hold a result, before UpdateView runs.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Cyleno.Backup.Common.UI.Controls;
using Cyleno.Backup.UI;
using Cyleno.Backup.UI.Common;

namespace OffhostValidationTools.Ui.Wizard.Pages
{
    public partial class SummaryPage : UserControl, IWizardPageView
    {
        #region Const
        private const int InformationImageIndex = SImageLists.Success;
        private const int WarningImageIndex = SImageLists.Warning;
        private const int ErrorImageIndex = SImageLists.Error;
        private const int HostImageIndex = SImageLists.Host;

        /// <summary>
        /// Carries an image index as a reference object in a subitem's Tag, which
        /// InitListHostsResult casts back.
        /// </summary>
        class WrapImageIndex
        {
            public readonly int Index;
            public WrapImageIndex(int index)
            {
                Index = index;
            }
        }
        #endregion

        private readonly Timer _toolTipTimer;
        private readonly OffhostValidationTools.Ui.Helpers.CListViewToolTip _listToolTip;

        private readonly CImageListViewHelper _lviHelper;

        private Ui.Helpers.IHvValidateSummaryController _controller;
        private CHostValidationXmlResult[] _hosts;
        private string _fileName;

        public SummaryPage()
        {
            InitializeComponent();
            // Reading Handle creates the native list window now, so the helper gets a valid
            // handle.
            _lviHelper = new CImageListViewHelper(_listSummary.Handle);
            _listToolTip = new OffhostValidationTools.Ui.Helpers.CListViewToolTip(_listSummary);
            _toolTipTimer = new Timer();
        }

        public void Init(Ui.Helpers.IHvValidateSummaryController controller)
        {
            _controller = controller;
            // Row icons, subitem icons and the header icon all index into this shared image list.
            _listSummary.SmallImageList = SImageLists.Instance.SmallImageList;
        }

        private void InitTimer()
        {
            _toolTipTimer.Stop();
            _toolTipTimer.Interval = 500;
            // Removing the handler before adding it keeps it attached only once when UpdateView
            // runs again.
            _toolTipTimer.Tick -= ToolTipTimerTick;
            _toolTipTimer.Tick += ToolTipTimerTick;
            _toolTipTimer.Start();
        }

        private void ToolTipTimerTick(object sender, EventArgs e)
        {
            _listToolTip.ShowIfNeeded(1);
        }

        private void InitLableResult()
        {
            // The label's own text is the format template, so the offhost name fills "{0}" only on
            // the first call; later calls find no placeholder and leave the text as it is.
            _lblOffhostName.Text = string.Format(_lblOffhostName.Text, _controller.Report.OffhostName);
            var result = GetResult();
            switch (result)
            {
                case EValidationResult.EWarning:
                    _pbResult.Image = SImageLists.Instance.SmallImageList.Images[WarningImageIndex];
                    _lblResult.Text = Properties.TextMessages.SummaryWarningMessage;
                    break;
                case EValidationResult.ESucceeded:
                    _pbResult.Image = SImageLists.Instance.SmallImageList.Images[InformationImageIndex];
                    _lblResult.Text = Properties.TextMessages.SummarySuccessMessage;
                    break;
                case EValidationResult.EFailed:
                    _pbResult.Image = SImageLists.Instance.SmallImageList.Images[ErrorImageIndex];
                    _lblResult.Text = Properties.TextMessages.SummaryErrorMessage;
                    break;
                // For any other status, the icon and message keep their previous values.
                default:
                    return;
            }
        }

        private void InitListHostsResult()
        {
            _listSummary.Items.Clear();
            foreach (var host in _hosts)
            {
                var item = CreateLvi(host);
                _listSummary.Items.Add(item);
                // Must follow Items.Add, because item.Index is -1 until the item is in the list.
                // Subitem 1 is the Result column, and the cast expects CreateSubitem to have set
                // Tag, which it does only for the three handled statuses.
                _lviHelper.SetSubItemImage(item.Index, 1, ((WrapImageIndex)item.SubItems[1].Tag).Index);
            }
        }

        private static ListViewItem CreateLvi(CHostValidationXmlResult host)
        {
            var item = new ListViewItem();
            item.Text = host.Name;
            item.ImageIndex = HostImageIndex;
            string details;
            // The details from GetValidationStatus become the text of the Result column.
            var result = host.GetValidationStatus(out details);
            var subItem = CreateSubitem(result, details);
            item.SubItems.Add(subItem);
            return item;
        }

        private static ListViewItem.ListViewSubItem CreateSubitem(EValidationResult status, string text)
        {
            var item = new ListViewItem.ListViewSubItem();
            item.Text = text;
            switch (status)
            {
                case EValidationResult.EWarning:
                    item.Tag = new WrapImageIndex(WarningImageIndex);
                    break;
                case EValidationResult.ESucceeded:
                    item.Tag = new WrapImageIndex(InformationImageIndex);
                    break;
                case EValidationResult.EFailed:
                    item.Tag = new WrapImageIndex(ErrorImageIndex);
                    break;
            }
            return item;
        }

        /// <summary>
        /// Returns EFailed as soon as any host failed, else EWarning if any host warned, else
        /// ESucceeded, which is also the result with no hosts. For example, hosts with Warning then
        /// Succeeded give EWarning. ValidationStatus recomputes on each read, so each host may be
        /// evaluated twice.
        /// </summary>
        private EValidationResult GetResult()
        {
            var hasWarning = false;
            foreach (var host in _hosts)
            {
                if (host.ValidationStatus == EValidationResult.EFailed)
                {
                    return EValidationResult.EFailed;
                }

                hasWarning = hasWarning || host.ValidationStatus == EValidationResult.EWarning;
            }

            return hasWarning ? EValidationResult.EWarning : EValidationResult.ESucceeded;
        }

        public void UpdateView()
        {
            try
            {
                using (new CWaitCursor(this))
                {
                    // _hosts must be set first because the label and list steps both read it.
                    _hosts = _controller.Report.Hosts;
                    InitLableResult();
                    InitListHostsResult();
                    CreateHtmlReport();
                    InitTimer();
                }
            }
            catch (Exception ex)
            {
                Cyleno.Backup.Common.CCatcher.Show(ex);
            }
        }

        private void CreateHtmlReport()
        {
            // Each call saves the report again and keeps only the returned path for the link.
            var html = OffhostValidationTools.Ui.Helpers.COffhostValidationReportGenerator.GenerateReport(_controller.Summary);
            _fileName = OffhostValidationTools.Ui.Helpers.COffhostValidationReportGenerator.SaveReportToTemp(html);
        }

        private void LblViewReportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (new CWaitCursor(this))
                {
                    // Opens the saved report through the shell; if no report was saved, the start
                    // fails and the error is shown like any other.
                    Process.Start(_fileName);
                }
            }
            catch (Exception ex)
            {
                Cyleno.Backup.Common.CCatcher.Show(ex);
            }
        }
    }
}
