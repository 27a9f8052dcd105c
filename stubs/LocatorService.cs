// Stands in for the program's web-service locator (an outside server).
// LocatorService answers "no endpoint": GetEndpoint returns null.
namespace FTM.UI.Common.Services
{
    /// <summary>
    /// Online pages the locator knows.
    /// </summary>
    public enum Location
    {
        MobileMediaInfo
    }

    /// <summary>
    /// Where an online page is.
    /// </summary>
    public class Endpoint
    {
        public Endpoint(string location)
        {
            this.Location = location;
        }

        public string Location { get; private set; }
    }

    /// <summary>
    /// Finds the address of an online page.
    /// </summary>
    public interface ILocatorService
    {
        Endpoint GetEndpoint(Location location, byte[] key);
    }

    /// <summary>
    /// Stand-in: no page is available.
    /// </summary>
    public class LocatorService : ILocatorService
    {
        public Endpoint GetEndpoint(Location location, byte[] key)
        {
            return null;
        }
    }
}
