using System;
using System.Collections;

namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// Browses the infrastructure the server knows (servers and what they hold) through views.
    /// </summary>
    public interface IVbSrvHierarchyBrowserService
    {
        Guid InitView(int intViewType);

        IEnumerable GetServers(Guid viewId);

        IEnumerable GetChildren(Guid viewId, object rootObject);

        IEnumerable Filter(Guid viewId, ArrayList types, string name);
    }
}
