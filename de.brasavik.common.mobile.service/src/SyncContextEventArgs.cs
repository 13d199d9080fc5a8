/*
 * Event data for sync and push completion, holding a copy of the given table names, or an empty
 * list by default.
 */
namespace de.brasavik.common.mobile.service
{
    public class SyncContextEventArgs : EventArgs
    {
        public List<string> Tables { get; }

        public SyncContextEventArgs()
        {
            Tables = new List<string>();
        }

        public SyncContextEventArgs(IEnumerable<string> tables)
        {
            Tables = new List<string>(tables);
        }
    }
}
