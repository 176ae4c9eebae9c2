/*
 * Lists offhost proxies and Hv hosts for a validation page, which picks one offhost and adds or
 * removes the Hv hosts to validate.
 */
using System.Windows.Forms;
using Cyleno.Backup.Core;
using Cyleno.Backup.Core.Infrastructure;
using Cyleno.Backup.UI;

namespace OffhostValidationTools.Ui.Helpers
{
    public interface IHvValidateHostsController
    {
        CHvProxy[] GetOffhosts();
        IHvItem[] GetHvHosts();
        void AddHvHost(IHvItem item);
        void RemoveHost(IHvItem item);
        CHost SelectedOffhost { get; set; }
        CHost[] SelectedHvHosts { get; }
    }
}
