/*
 * Client wrapper for a remote hierarchy browser. InitView returns a view Guid, and GetServers,
 * GetChildren and Filter each take that id, make one remote call and rebuild the string return
 * value into CHierarchyEntity items with UnserialArray.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Model;
using Cyleno.Common.Remoting;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    public class CVbSrvHierarchyBrowserService : IVbSrvHierarchyBrowserService
    {
        private CVbSrvInvoker _invoker;
        private CRemoteObjRef _objRef;

        public CVbSrvHierarchyBrowserService(CVbSrvInvoker invoker, CRemoteObjRef objRef)
        {
            _invoker = invoker;
            _objRef = objRef;
        }

        #region IBrowserService Members

        public System.Guid InitView(int intViewType)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "InitView");
            callSpec.InParams.Add("viewType", (long)intViewType);
            _invoker.Invoke(callSpec);

            return callSpec.OutSpec.ReturnValue.ToGuid();
        }

        public IEnumerable GetServers(System.Guid viewId)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetServers");
            callSpec.InParams.Add("viewId", viewId);
            _invoker.Invoke(callSpec);

            return CHierarchyEntity.UnserialArray(callSpec.OutSpec.ReturnValue.ToString());
        }

        public IEnumerable GetChildren(Guid viewId, object rootObject)
        {
            CCallSpec callSpec = CCallSpec.Make(_objRef, "GetChildren");
            callSpec.InParams.Add("viewId", viewId);
            // rootObject must be a string or null; any other type makes the cast throw
            // InvalidCastException before the call is invoked.
            callSpec.InParams.Add("rootObjId", (string)rootObject);
            _invoker.Invoke(callSpec);

            return CHierarchyEntity.UnserialArray(callSpec.OutSpec.ReturnValue.ToString());
        }

        public IEnumerable Filter(Guid viewId, ArrayList types, string name)
        {
            // Converts each boxed entity type to its integer value so that an int array is sent; a
            // list holding two types gives two ints, and an empty list sends an empty array.
            List<int> typesList = new List<int>();
            foreach (object typeObj in types)
                typesList.Add((int)(HierarchyEntityTypes)typeObj);
            CCallSpec callSpec = CCallSpec.Make(_objRef, "Filter");
            callSpec.InParams.Add("viewId", viewId);
            callSpec.InParams.Add("types", typesList.ToArray());
            callSpec.InParams.Add("name", name);
            _invoker.Invoke(callSpec);

            return CHierarchyEntity.UnserialArray(callSpec.OutSpec.ReturnValue.ToString());
        }

        #endregion
    }
}
