// Stands in for the program's tree-sync engine (an outside server).
// SyncService answers "no sync": GetCurrentState returns null.
namespace FTM.Shared.Services
{
    /// <summary>
    /// Kind of sync task.
    /// </summary>
    public enum SyncType
    {
        Normal,
        Media
    }

    /// <summary>
    /// State of the sync of one tree.
    /// </summary>
    public class FtmSyncState
    {
        public SyncType TaskType { get; set; }

        public long TreeId { get; set; }
    }

    /// <summary>
    /// The tree-sync service.
    /// </summary>
    public interface ISyncService
    {
        FtmSyncState GetCurrentState();
    }

    /// <summary>
    /// Stand-in: no tree is synced.
    /// </summary>
    public class SyncService : ISyncService
    {
        public FtmSyncState GetCurrentState()
        {
            return null;
        }
    }
}
