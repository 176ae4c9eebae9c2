/*
 * Shows the available offhosts in a drop-down and keeps the controller's selected offhost in step
 * with it. Init stores the controller and fills the list, and each later selection change sets the
 * controller's offhost.
 */
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.Common.UI.Controls;
using Cyleno.Backup.Core;
using OffhostValidationTools.Ui.Helpers;

namespace OffhostValidationTools.Ui.Controls
{
   public partial class HvOffhostCtrl : System.Windows.Forms.UserControl
   {
      private IHvValidateHostsController _controller;
      /// <summary>
      /// Kept in the same order as the combo items, so a combo index picks the matching proxy.
      /// </summary>
      private CHvProxy[] _proxies;

      public HvOffhostCtrl ()
      {
         InitializeComponent();
      }
      
      public void Init (IHvValidateHostsController controller)
      {
         _controller = controller;
         FillOffhosts();
      }

      void FillOffhosts ()
      {
         _cbOffHosts.Items.Clear();

         if (_controller == null)
            return;

         _proxies = _controller.GetOffhosts();
         // Ordinal comparison gives a culture-independent, case-sensitive order by name, so
         // "HostB" sorts before "hosta".
         Array.Sort(_proxies,
            delegate (CHvProxy x, CHvProxy y)
            {
               return String.Compare(x.Name, y.Name, System.StringComparison.Ordinal);
            });

         foreach (CHvProxy p in _proxies)
            _cbOffHosts.Items.Add(p.Name);

         // When there is at least one proxy, the first is selected and handed to the controller;
         // an empty list leaves nothing selected.
         if (_proxies.Length > 0)
         {
            _cbOffHosts.SelectedIndex = 0;
	         _controller.SelectedOffhost = _proxies[_cbOffHosts.SelectedIndex].Host;
         }
      }

      private void CbOffHostsSelectedIndexChanged (object sender, EventArgs e)
      {
         try
         {
	         _controller.SelectedOffhost = _proxies[_cbOffHosts.SelectedIndex].Host;
         }
         catch (Exception ex)
         {
            CCatcher.Show(ex);
         }
      }
   }
}
