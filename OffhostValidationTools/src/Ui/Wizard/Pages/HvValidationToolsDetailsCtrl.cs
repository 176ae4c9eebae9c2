/*
 * Wizard page that runs the host validations and shows their progress. UpdateView creates a
 * submission manager for the controller's submissions, subscribes to its log, host-validated and
 * complete events, resets the progress bar and timers, then calls Execute. Log updates arrive as
 * batches of records; each record is matched to an existing row by OrdinalId or added as a new
 * row. A one-second timer refreshes durations and a half-second timer shows tooltips. On
 * completion the XML report goes to the controller and a result summary replaces the progress bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using OffhostValidationTools.Properties;
using OffhostValidationTools.Ui.Helpers;
using Cyleno.Backup.Common;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Backup.UI;
using Cyleno.Backup.UI.Common;

namespace OffhostValidationTools.Ui.Wizard.Pages
{
    public partial class HvValidationToolsDetailsCtrl : UserControl, IWizardPageView, IWizardPageValidator
    {
        /// <summary>
        /// Used by UpdateDuration to run itself again on the list view's thread through Invoke.
        /// </summary>
        private delegate void UpdateDurationSafeDelegate();
        private readonly Timer _toolTipTimer = new Timer();
        private readonly Timer _updateDurationTimer = new Timer();
        public event EventHandler TaskComplete;

        /// <summary>
        /// Null until UpdateView runs. IsWorking and StopJob allow null, but Validate,
        /// OnTaskComplete and the cancel link expect UpdateView to have run first.
        /// </summary>
        private CHvHostSubmissionManager _manager;
        private IHvDetailsController _controller;
        private CListViewToolTip _listToolTip;

        public bool IsWorking
        {
            get
            {
                return _manager != null && _manager.IsWorking;
            }
        }

        public void StopJob()
        {
            if(_manager == null)
            {
                return;
            }

            if(_manager.IsWorking)
            {
                _manager.Stop();
            }
        }

        /// <summary>
        /// The report is handed to the controller before the view changes. The bar is set to
        /// Maximum so it reads full whatever count was reached, and the TaskComplete subscribers
        /// are told last.
        /// </summary>
        public void OnTaskComplete()
        {
            EventHandler handler = TaskComplete;
            _controller.SetResult(_manager.Submission.XmlReport);
            _progress.Visible = false;
            _lblProgress.Visible = true;
            _lblProgress.Text = GetResult(_manager.Submission.XmlReport);
            _progress.Value = _progress.Maximum;
            _lblCancel.Enabled = false;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The first failed host returns the error text at once; otherwise any warning gives the
        /// warning text, and no hosts at all gives success. For example, Warning then Success gives
        /// WarningResult, while Warning then Failed gives ErrorResult.
        /// </summary>
        private static String GetResult(COffhostValidationXmlReport report)
        {
            bool warned = false;
            foreach(CHostValidationXmlResult result in report.Hosts)
            {
                if(result.ValidationStatus == EValidationResult.EFailed)
                {
                    return TextMessages.ErrorResult;
                }
                warned = warned || ( result.ValidationStatus == EValidationResult.EWarning );
            }
            return warned ? TextMessages.WarningResult : TextMessages.SuccessResult;
        }
        

        public HvValidationToolsDetailsCtrl()
        {
            InitializeComponent();
        }

        public void Init(IHvDetailsController controller)
        {
            _controller = controller;
            _listLog.SmallImageList = SImageLists.Instance.SmallImageList;
            _listToolTip = new CListViewToolTip(_listLog);
            InitSorterLog();
        }

        private void InitSorterLog()
        {
            // Column 0 uses CLogItemSorter, so rows stay ordered by log OrdinalId even when a
            // record is added out of order.
            _listLog.SetColumnComparerType(0, typeof(CLogItemSorter));
            _listLog.ListViewItemSorter = new CLogItemSorter(0, true);
        }

        private void ManagerAllSubmissionsComplete(object sender, EventArgs e)
        {
            _updateDurationTimer.Stop();
            OnTaskComplete();
        }

        private void ManagerCurrentLogChanged(object sender, CTaskLogEventArgs e)
        {
            FillLogList(e.LogUpdates);
        }

        private void FillLogList(CTaskLogUpdates updates)
        {
            CTaskLogRecord[] records = updates.UpdatedRecords;
            // The ListViewUpdater scope is disposed even if filling the rows throws.
            using(new ListViewUpdater(_listLog))
            {
                FillItems(records);
            }
        }

        private void FillItems(IEnumerable<CTaskLogRecord> records)
        {
            foreach(CTaskLogRecord tlRec in records)
            {
                // A record already shown is updated in place, so repeated updates of the same
                // OrdinalId never add duplicate rows.
                ListViewItem item = GetSessionLogItem(tlRec);

                // Title and description are joined and flattened to one line so each record fits
                // in a single row.
                item.Text = StringHelper.GetSingleLineStr(tlRec.Title + " " + tlRec.Description);
                item.SubItems[1].Text = GetTimeString(tlRec);
                item.Tag = tlRec;
                // A status not listed here leaves the row's previous image unchanged.
                switch(tlRec.Status)
                {
                    case ETaskLogRecordStatus.ESuccess:
                        item.ImageIndex = SImageLists.Success;
                        break;
                    case ETaskLogRecordStatus.EWarning:
                        item.ImageIndex = SImageLists.Warning;
                        break;
                    case ETaskLogRecordStatus.EFailed:
                        item.ImageIndex = SImageLists.Error;
                        break;
                    case ETaskLogRecordStatus.EInProgress:
                        item.ImageIndex = SImageLists.InProgress;
                        break;
                }
            }
            if(_listLog.Items.Count > 0)
            {
                Rectangle firstItemBounds = _listLog.Items[0].Bounds;
                // This scrolls to the last row only once the rows would overflow the list. With
                // 18-pixel rows, 13 rows give 18*13+25=259, which exceeds the 253-pixel height.
                if(firstItemBounds.Height * _listLog.Items.Count + 25 > _listLog.Height)
                {
                    _listLog.EnsureVisible(_listLog.Items.Count - 1);
                }
            }
        }

        private ListViewItem GetSessionLogItem(CTaskLogRecord tlRec)
        {
            foreach(ListViewItem item in _listLog.Items)
            {
                // The cast assumes every row has a record in its Tag; the rows created below
                // always get one.
                if(((CTaskLogRecord)item.Tag).OrdinalId == tlRec.OrdinalId)
                {
                    return item;
                }
            }
            ListViewItem newItem = new ListViewItem();
            // The second sub-item backs the Duration column, so SubItems[1] exists for every row.
            newItem.SubItems.Add("");
            newItem.Tag = tlRec;
            _listLog.Items.Add(newItem);
            return newItem;
        }

        private static String GetTimeString(CTaskLogRecord tlRec)
        {
            TimeSpan span = tlRec.UpdateTime - tlRec.StartTime;
            // Hours come from TotalHours, so spans over a day still read correctly. For example,
            // 3725 seconds gives "1:02:05" and 26 hours gives "26:00:00".
            String str = String.Format("{0}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
            if(str == "0:00:00")
            {
                // A zero duration is shown blank rather than as 0:00:00.
                str = "";
            }
            return str;
        }

        public void UpdateView()
        {
            UpdateView(_controller.Submissions);
        }

        public void UpdateView(CHvValidateSubmission submissions)
        {
            try
            {
                // Each call clears the log and builds a new manager. The cancel link is enabled
                // only after Execute returns without throwing; on an exception both timers are
                // stopped and the error is shown.
                _listLog.Items.Clear();
                _manager = new CHvHostSubmissionManager(submissions, this);
                InitEventHandlers();
                InitProgress();
                InitTimers();

                _manager.Execute();
                _lblCancel.Enabled = true;
            }
            catch(Exception ex)
            {
                _toolTipTimer.Stop();
                _updateDurationTimer.Stop();
                CCatcher.Show(ex);
            }
        }

        private void InitEventHandlers()
        {
            _manager.LogUpdated += ManagerCurrentLogChanged;
            _manager.Complete += ManagerAllSubmissionsComplete;
            _manager.HostValidated += ManagerHostValidated;
        }

        private void InitTimers()
        {
            _toolTipTimer.Stop();
            _toolTipTimer.Interval = 500;
            // Removing the handler before adding it keeps repeated UpdateView calls from attaching
            // it twice. Stopping and starting again restarts the interval.
            _toolTipTimer.Tick -= ToolTipTimerTick;
            _toolTipTimer.Tick += ToolTipTimerTick;
            _toolTipTimer.Start();

            _updateDurationTimer.Stop();
            _updateDurationTimer.Interval = 1000;
            _updateDurationTimer.Tick -= UpdateDurationTimerTick;
            _updateDurationTimer.Tick += UpdateDurationTimerTick;
            _updateDurationTimer.Start();
        }

        private void UpdateDurationTimerTick(object sender, EventArgs e)
        {
            UpdateDuration();
        }

        private void ManagerHostValidated(object sender, CHostValidationEventArgs e)
        {
            // Each validated host advances the bar by one, up to the host count set as Maximum in
            // InitProgress. e.Count is the number of hosts done.
            _progress.Value += 1;
            _lblHostsCounts.Text = String.Format("{0} of {1} Host(s)", e.Count, _manager.Submission.HvHosts.Length);
        }

        private void InitProgress()
        {
            _lblProgress.Visible = false;
            _progress.Visible = true;
            _progress.Value = 0;
            _progress.Minimum = 0;
            _progress.Maximum = _controller.Submissions.HvHosts.Length;
            _lblHostsCounts.Text = String.Format("{0} of {1} Host(s)", 0, _manager.Submission.HvHosts.Length);
        }

        private void ToolTipTimerTick(object sender, EventArgs e)
        {
            // Tooltips are held back while the context menu is open, so they do not cover it.
            if(!_contextMenu.Visible)
            {
                _listToolTip.ShowIfNeeded(0);
            }
        }

        public bool Validate(out string error)
        {
            error = null;
            // Leaving the page is refused while validation runs. Otherwise the tooltip timer is
            // stopped, since the page is about to be left.
            if (_manager.IsWorking)
            {
                error = "[TBD] Submissions is working!";
                return false;
            }
            _toolTipTimer.Stop();
            return true;
        }

        private void CopyToClipboardToolStripMenuItemClick(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        private void CopyToClipboard()
        {
            StringBuilder sb = new StringBuilder();
            // Copies the selected rows, or every row when none is selected, as start time, " :: "
            // and title per line. Descriptions are not included.
            if(_listLog.SelectedItems.Count > 0)
            {
                foreach(ListViewItem item in _listLog.SelectedItems)
                {
                    CTaskLogRecord tlRec = (CTaskLogRecord)item.Tag;
                    sb.Append(tlRec.StartTime).
                       Append(" :: ").
                       Append(tlRec.Title).
                       Append(Environment.NewLine);
                }
            }
            else
            {
                foreach(ListViewItem item in _listLog.Items)
                {
                    CTaskLogRecord tlRec = (CTaskLogRecord)item.Tag;
                    sb.Append(tlRec.StartTime).
                       Append(" :: ").
                       Append(tlRec.Title).
                       Append(Environment.NewLine);
                }
            }
            // When there are no rows, the clipboard is left unchanged.
            if(sb.Length > 0)
            {
                Clipboard.SetText(sb.ToString());
            }

        }

        private void ListLogKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+A does not match. Setting
            // Handled stops the list view's own handling of the keys.
            if(e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
            {
                CWizardPageHelper.SafeCommandExecute(SelectAll);
                e.Handled = true;
                return;
            }
            if(e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                CopyToClipboard();
                e.Handled = true;
            }
        }
        
        private void SelectAll()
        {
            foreach(ListViewItem item in _listLog.Items)
            {
                item.Selected = true;
            }
        }

        private void ContextMenuVisibleChanged(object sender, EventArgs e)
        {
            // Hides any open tooltip as soon as the context menu appears.
            if(_contextMenu.Visible)
            {
                _listToolTip.HideToolTip();
            }
        }

        private static String GetInProgressTimeString(CTaskLogRecord tlRec)
        {
            String str;
            // A running record is measured up to now, so its duration grows on each tick. Finished
            // records use their stored update time.
            if(tlRec.Status == ETaskLogRecordStatus.EInProgress)
            {
                TimeSpan span = DateTime.Now - tlRec.StartTime;
                str = String.Format("{0}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
                if(str == "0:00:00")
                {
                    str = "";
                }
            }
            else
            {
                str = GetTimeString(tlRec);
            }
            return str;
        }

        private void UpdateDuration()
        {
            // When called from another thread, the update is rerun on the list view's thread and
            // this call returns.
            if(_listLog.InvokeRequired)
            {
                _listLog.Invoke(new UpdateDurationSafeDelegate(UpdateDuration));
                return;
            }
            try
            {
                foreach(ListViewItem item in _listLog.Items)
                {
                    CTaskLogRecord tlRec = (CTaskLogRecord)item.Tag;
                    item.SubItems[1].Text = GetInProgressTimeString(tlRec);
                }
            }
            catch(Exception exc)
            {
                // Stopping the timer first means a failing refresh shows its error once, not every
                // second.
                _updateDurationTimer.Stop();
                CCatcher.Show(exc);
            }
        }

        private void LblCancelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clicks after the work has finished are ignored. The link is disabled before Cancel
            // so a second click cannot cancel again.
            if (!_manager.IsWorking)
            {
                return;
            }
            _lblCancel.Enabled = false;
            _manager.Cancel();
        }
    }
}
