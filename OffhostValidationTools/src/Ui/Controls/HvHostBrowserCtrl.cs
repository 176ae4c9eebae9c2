/*
 * A user control that lists Hyper-V hosts with check boxes and passes check changes on to a
 * controller. Init stores the controller and fills the list, loading hosts through a background
 * runner, skipping repeated names and tagging each row with its host item. Checking or unchecking
 * a row adds or removes that item in the controller, and CheckedItems reads the selection back
 * from the controller, not from the list view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OffhostValidationTools.Ui.Helpers;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Infrastructure;
using Cyleno.Backup.Common.UI.Controls;
using Cyleno.Backup.UI;
using System.ComponentModel;

namespace OffhostValidationTools.Ui.Controls
{
    public partial class HvHostBrowserCtrl : UserControl
    {
        IHvValidateHostsController _controller;

        public HvHostBrowserCtrl()
        {
            InitializeComponent();

            _lvHosts.LargeImageList = SImageLists.Instance.LargeImageList;
            _lvHosts.SmallImageList = SImageLists.Instance.SmallImageList;
        }

        /// <summary>
        /// Call this before CheckedItems is read or any row is checked, since both use _controller
        /// with no null check. A second call adds the rows again, because the list is never
        /// cleared.
        /// </summary>
        public void Init(IHvValidateHostsController controller)
        {
            _controller = controller;
            FillHostsListView();
        }

        void FillHostsListView()
        {
            if (_controller == null)
                return;

            try
            {
                // Duplicates are detected by Name, so a later host with the same name but a
                // different Id is skipped, and the first one seen wins.
                Set<string> ExistHvHosts = new Set<string>();

                IEnumerable<IHvItem> hvhosts = GetHvHosts();                

                if (hvhosts != null)
                    foreach (IHvItem h in hvhosts)
                    {
                        if (ExistHvHosts.Exist(h.Name))
                            continue;

                        _lvHosts.Items.Add(CreateLvi(h));

                        ExistHvHosts.Add(h.Name);
                    }
            }
            catch (Exception ex)
            {
                // Any failure while loading or adding rows is shown through CCatcher, and rows
                // already added stay in the list.
                CCatcher.Show(ex);
            }
        }

        IEnumerable<IHvItem> GetHvHosts()
        {
            IHvItem[] hosts = null;
            Log.Message("[GUI] Loading Hyper-V Hosts...");
            // The delegate writes to the captured local hosts. If the controller call leaves it
            // unset, null is returned and FillHostsListView adds nothing.
            CBackgroundFunctionRunner.Function func = delegate
            {
                hosts = _controller.GetHvHosts();
            };
            CBackgroundFunctionRunner.Run(func, "[TBD] Loading Hyper-V Hosts");
            Log.Message("[GUI] Hyper-V Hosts Loaded");
            return hosts;
        }

        static ListViewItem CreateLvi(IHvItem item)
        {
            ListViewItem newItem = new ListViewItem();
            newItem.Tag = item;
            // The row key is the item Id, while the visible text is the host name. The second
            // column shows the connection host's description.
            newItem.Name = item.Id;
            newItem.Text = item.Name;
            newItem.ImageIndex = SImageLists.GetImageIndex(item, true);
            newItem.SubItems.Add(item.ConnHost.Description);

            return newItem;
        }

        [Browsable(false)]
        public CHost[] CheckedItems
        {
            get { return _controller.SelectedHvHosts; }
        }

        private void LvHostsItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Rows with no tag are ignored. Otherwise the tag, cast to IHvItem, is added on check
            // and removed on uncheck.
            if (e.Item.Tag == null)
                return;
            
            if (e.Item.Checked)
                _controller.AddHvHost((IHvItem)e.Item.Tag);
            else
                _controller.RemoveHost((IHvItem)e.Item.Tag);
        }
    }
}
