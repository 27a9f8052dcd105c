using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data.Commands.Media;
using TaldaTor.Shared.Interfaces;

namespace FTM.Data.Commands.CommandCreators
{
    /// <summary>
    /// Creates media commands. A command is opened before the change and committed when disposed.
    /// </summary>
    public static class MediaCommandCreator
    {
        /// <summary>
        /// The post-update form: the items are handed over with UpdateCommand after the change.
        /// </summary>
        public static T Create<T>() where T : MediaCommand, new()
        {
            return Create<T>(null, null, true, true);
        }

        /// <summary>
        /// Snapshots the items; on Dispose the changed ones are saved.
        /// </summary>
        public static T Create<T>(IList<IMedia> items) where T : MediaCommand, new()
        {
            return Create<T>(items, null, true, true);
        }

        /// <param name="items">The media about to change.</param>
        /// <param name="container">The tree the items belong to (a DataManager); null takes each item's own.</param>
        /// <param name="commit">True saves the tree when the command is disposed.</param>
        /// <param name="onlyIfChanged">True saves only when an item differs from its snapshot or was
        /// passed to UpdateCommand; false always saves.</param>
        public static T Create<T>(IList<IMedia> items, IMediaContainer container, bool commit, bool onlyIfChanged) where T : MediaCommand, new()
        {
            var command = new T();
            command.Begin(items, container as DataManager, commit, onlyIfChanged);
            return command;
        }
    }
}

namespace FTM.Data.Commands.Media
{
    /// <summary>
    /// A command whose items are given after they changed.
    /// </summary>
    public interface IMediaCommandPostUpdate : IDisposable
    {
        void UpdateCommand(IEnumerable<IMedia> changedItems);
    }

    /// <summary>
    /// Base of the media commands: remembers the items as they were and completes on Dispose.
    /// </summary>
    public abstract class MediaCommand : IDisposable
    {
        private readonly List<KeyValuePair<IMedia, string>> snapshots = new List<KeyValuePair<IMedia, string>>();
        private readonly List<IMedia> updated = new List<IMedia>();
        private DataManager tree;
        private bool commit;
        private bool onlyIfChanged;
        private bool disposed;

        internal void Begin(IEnumerable<IMedia> items, DataManager container, bool commit, bool onlyIfChanged)
        {
            this.tree = container;
            this.commit = commit;
            this.onlyIfChanged = onlyIfChanged;
            this.snapshots.AddRange((items ?? Enumerable.Empty<IMedia>()).Where(m => m != null).Select(m => new KeyValuePair<IMedia, string>(m, Snapshot(m))));
        }

        /// <summary>
        /// Adds items that have already changed.
        /// </summary>
        protected void AddUpdated(IEnumerable<IMedia> items)
        {
            this.updated.AddRange(items.Where(m => m != null));
        }

        /// <summary>
        /// Saves the trees of the changed items.
        /// </summary>
        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            var changed = this.snapshots.Where(s => !this.onlyIfChanged || Snapshot(s.Key) != s.Value).Select(s => s.Key).Concat(this.updated).ToList();
            if (!this.commit || changed.Count == 0)
            {
                return;
            }

            var trees = this.tree != null ? new[] { this.tree } : changed.OfType<DbMedia>().Select(m => m.Db).Distinct().ToArray();
            foreach (DataManager db in trees)
            {
                db.Commit();
            }
        }

        private static string Snapshot(IMedia m)
        {
            return string.Join("\u001f", m.Filename, m.Caption, m.Date, m.Description, m.IsPrivate, m.WatermarkId, string.Join("\u001e", m.Categories ?? new string[0]));
        }
    }

    /// <summary>
    /// Edits the caption, date, description, privacy, watermark or categories of media; the
    /// changes are saved as one edit when the command is disposed.
    /// </summary>
    public class CommandEditMedia : MediaCommand, IMediaCommandPostUpdate
    {
        public void UpdateCommand(IEnumerable<IMedia> changedItems)
        {
            this.AddUpdated(changedItems);
        }
    }
}
