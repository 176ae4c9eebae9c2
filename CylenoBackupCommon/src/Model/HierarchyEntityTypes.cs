namespace Cyleno.Backup.Model
{
    /// <summary>
    /// Kinds of the objects in the infrastructure views.
    /// </summary>
    public enum HierarchyEntityTypes
    {
        Server = 0,
        Folder = 1,
        Vm = 2,
    }
}
