using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TaldaTor.Shared.Interfaces;

namespace TaldaTor.Shared
{
    /// <summary>
    /// Sex of a person; the views show every value other than Male with the female icons.
    /// </summary>
    public enum Sex
    {
        Unknown = 0,
        Male,
        Female
    }

    /// <summary>
    /// What the category editor acts on. NoCategory and NONE both mean "the selected media",
    /// Image means "the media shown in the details view".
    /// </summary>
    public enum CategoryType
    {
        NONE = 0,
        NoCategory = 0,
        Image = 1
    }

    /// <summary>
    /// An object that formats itself with a named format and a format provider.
    /// </summary>
    public interface IFormattableEx
    {
        string ToString(string format, IFormatProvider provider);
    }

    /// <summary>
    /// Extension methods for tasks and lists.
    /// </summary>
    public static class TaskExtensions
    {
        #region Task
        /// <summary>
        /// Lets a task run on without waiting for it; a fault is observed so it is not rethrown
        /// by the finalizer.
        /// </summary>
        public static void Forget(this Task task)
        {
            task?.IgnoreExceptions();
        }

        /// <summary>
        /// Observes the task's exception and returns the same task instance, so callers can still
        /// compare it with a stored task and read its status.
        /// </summary>
        public static Task IgnoreExceptions(this Task task)
        {
            task?.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }

        /// <summary>
        /// Observes the task's exception and returns the same task instance.
        /// </summary>
        public static Task<T> IgnoreExceptions<T>(this Task<T> task)
        {
            ((Task)task).IgnoreExceptions();
            return task;
        }
        #endregion

        #region IList
        /// <summary>
        /// Appends the items to any list.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            if (list is List<T> concrete)
            {
                concrete.AddRange(items);
                return;
            }

            foreach (var item in items)
            {
                list.Add(item);
            }
        }
        #endregion
    }
}

namespace TaldaTor.Shared.SystemDataInfo
{
    /// <summary>
    /// Order of the name parts when a person is shown as text.
    /// </summary>
    public enum PersonFormatSpecifier
    {
        FirstLast = 0,
        LastFirst
    }
}

namespace TaldaTor.Shared.CustomDataProviders
{
    /// <summary>
    /// Format provider for rich-text output of data objects.
    /// </summary>
    public class RtfFormatInfo : IFormatProvider, ICloneable
    {
        /// <summary>
        /// What a formatted text includes.
        /// </summary>
        [Flags]
        public enum FormatOptions
        {
            None = 0,
            IncludeMediaRefsMask = 1
        }

        public FormatOptions Options { get; set; }

        public object GetFormat(Type formatType)
        {
            return formatType.IsInstanceOfType(this) ? this : null;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Format provider for citations. Default includes the count of media linked to the citation.
    /// </summary>
    public class CitationFormatInfo : RtfFormatInfo
    {
        public static CitationFormatInfo Default { get; } = new CitationFormatInfo { Options = FormatOptions.IncludeMediaRefsMask };
    }
}

namespace TaldaTor.Shared.Data
{
    /// <summary>
    /// One row of the links of a media: the owner that links to it and, when FactId is above 0,
    /// the fact of that owner. As a container it stands for the owner it was made for.
    /// </summary>
    public struct MediaLinkData : IMediaContainer
    {
        /// <summary>
        /// The object the link was made to (the fact when there is one, else the owner).
        /// </summary>
        internal IMediaContainer Container { get; }

        public MediaLinkData(Type ownerType, int ownerId, int factId, int mediaFileId, string title, Sex personSex, IMediaContainer container)
        {
            this.OwnerType = ownerType;
            this.OwnerId = ownerId;
            this.FactId = factId;
            this.MediaFileId = mediaFileId;
            this.Title = title;
            this.PersonSex = personSex;
            this.Container = container;
        }

        /// <summary>
        /// typeof(IPerson), typeof(IRelationship), typeof(IPlace), typeof(ICitation) or typeof(IMasterSource).
        /// </summary>
        public Type OwnerType { get; }
        public int OwnerId { get; }
        /// <summary>
        /// 0 when the link is to the owner itself.
        /// </summary>
        public int FactId { get; }
        public int MediaFileId { get; }
        public string Title { get; }
        public Sex PersonSex { get; }

        public IMediaManager Media
        {
            get { return this.Container?.Media; }
        }
    }
}

namespace TaldaTor.Shared.Data.Interfaces
{
    /// <summary>
    /// A list of data objects of one kind, looked up by ID.
    /// </summary>
    public interface IEntityList<T> where T : class
    {
        int Count { get; }

        /// <summary>
        /// Returns null when there is no object with that ID.
        /// </summary>
        T Get(int id);

        IEnumerable<T> GetAll();
    }
}

namespace TaldaTor.Shared.Utils
{
    /// <summary>
    /// Tells media files apart by extension: photos are image files, stories are text documents.
    /// </summary>
    public static class MediaFileTypes
    {
        private static readonly string[] storyExtensions = { ".txt", ".rtf", ".doc", ".docx", ".odt" };

        public static bool IsImage(string filename)
        {
            return FTM.Shared.ImageUtils.IsImage(filename);
        }

        public static bool IsStory(string filename)
        {
            return HasExtension(filename, storyExtensions);
        }

        private static bool HasExtension(string filename, string[] extensions)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            string extension = Path.GetExtension(filename);
            return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
