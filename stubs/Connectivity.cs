// Stands in for the program's online connection and cloud-sync clients (outside servers).
// ConnectionManager answers "not connected"; CloudSyncService answers "not logged in".
namespace FTM.Connectivity
{
    /// <summary>
    /// State of the connection to the online services.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connected,
        Online
    }

    /// <summary>
    /// Reports the connection to the online services.
    /// </summary>
    public interface IConnectionManager
    {
        ConnectionState ConnectionState { get; }
    }

    /// <summary>
    /// Stand-in: there is no connection.
    /// </summary>
    public class ConnectionManager : IConnectionManager
    {
        public ConnectionState ConnectionState
        {
            get { return ConnectionState.Disconnected; }
        }
    }

    /// <summary>
    /// The cloud sync account.
    /// </summary>
    public interface ICloudSyncService
    {
        bool IsLoggedIn { get; }
    }

    /// <summary>
    /// Stand-in: nobody is logged in.
    /// </summary>
    public class CloudSyncService : ICloudSyncService
    {
        public bool IsLoggedIn
        {
            get { return false; }
        }
    }
}
