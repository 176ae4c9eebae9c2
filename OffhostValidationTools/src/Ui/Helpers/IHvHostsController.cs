using System.Windows.Forms;
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Infrastructure;
using Cyleno.Backup.Model;
using Cyleno.Backup.UI;
using System;
using System.Linq;

namespace OffhostValidationTools.Ui.Helpers
{
    /// <summary>
    /// Manages the available hosts list for Offhost Validation Manager. 
    /// </summary>
    public interface IHvHostsController
    {
        /// <summary>
        /// Retrieve all available Hv compatible Hosts from the Cyleno backup tree
        /// </summary>
        /// <returns>Array of HVItem</returns>
        IHvItem[] GetHvHosts();
        /// <summary>
        /// Assigns an image index for rendering into the control.
        /// </summary>
        /// <param name="item">Hv compatible object</param>
        /// <returns>index</returns>
        int GetImageIndex(IHvItem item);
        /// <summary>
        /// Get the list of Offhost Proxies
        /// </summary>
        /// <returns>array of offhosts</returns>
        CHvProxy[] GetOffhosts();
        /// <summary>
        /// Gets or sets the Offhost that is currently selected.
        /// </summary>
        CHvProxy OffhostSelected { get; set; }
    }
}
