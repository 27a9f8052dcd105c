using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.NextDB.Managers;

namespace FTM.Data.NextDB
{
    /// <summary>
    /// The tree's stores beside people and media; here only the watermarks.
    /// </summary>
    public class NextDbContext
    {
        internal NextDbContext(IDbWatermarkManager watermarkManager)
        {
            this.DbWatermarkManager = watermarkManager;
        }

        public IDbWatermarkManager DbWatermarkManager { get; }
    }
}

namespace FTM.Data.NextDB.Managers
{
    /// <summary>
    /// The named watermarks that can be put on images.
    /// </summary>
    public interface IDbWatermarkManager
    {
        /// <summary>
        /// Names in file order.
        /// </summary>
        IList<string> GetWatermarkNames();

        /// <summary>
        /// Null when no watermark has that name.
        /// </summary>
        long? GetWatermarkIdByName(string name);

        /// <summary>
        /// Null when the ID is null or unknown.
        /// </summary>
        string GetWatermarkNameById(long? id);
    }

    internal class DbWatermarkManager : IDbWatermarkManager
    {
        internal readonly List<KeyValuePair<long, string>> Items = new List<KeyValuePair<long, string>>();

        public IList<string> GetWatermarkNames()
        {
            return this.Items.Select(w => w.Value).ToList();
        }

        public long? GetWatermarkIdByName(string name)
        {
            return this.Items.Where(w => w.Value == name).Select(w => (long?)w.Key).FirstOrDefault();
        }

        public string GetWatermarkNameById(long? id)
        {
            return this.Items.Where(w => w.Key == id).Select(w => w.Value).FirstOrDefault();
        }
    }
}
