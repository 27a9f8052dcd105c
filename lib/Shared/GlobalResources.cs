/*
 * Hands out transparent bitmaps: 32 x 32 for the large images and 16 x 16 for the small ones. Each
 * property calls Get with only its size, and the compiler fills in the property's name, which is
 * the cache key. A bitmap is made on the first read, and every later read of that property returns
 * the same instance. The class never removes or disposes a cached bitmap.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace FTM.Shared
{
    /// <summary>
    /// Images shared by the program's views. The artwork is not part of the project, so each image
    /// is a blank (transparent) placeholder of the right size, made once and cached.
    /// </summary>
    public static class GlobalResources
    {
        /// <summary>
        /// Shared across threads, so Get locks it; the test and the add are then one step, and two
        /// callers can't each make a bitmap for one name.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> Cache = new Dictionary<string, Bitmap>();

        #region Large (32 x 32)

        /// <summary>
        /// Sharing a size does not share an image: tb_print and tb_print_disabled are both 32, but
        /// their names differ, so they get separate bitmaps.
        /// </summary>
        public static Bitmap artifact_add_large => Get(32);
        public static Bitmap artifact_delete_large => Get(32);
        public static Bitmap tb_print => Get(32);
        public static Bitmap tb_print_disabled => Get(32);
        public static Bitmap tb_share => Get(32);
        public static Bitmap tb_share_disabled => Get(32);
        public static Bitmap lpane_index => Get(32);

        #endregion

        #region Small (16 x 16)

        public static Bitmap ToolStripArtifact => Get(16);
        public static Bitmap NavStackBackButton => Get(16);
        public static Bitmap NavStackForwardButton => Get(16);
        public static Bitmap media_small => Get(16);
        public static Bitmap rpane_facts => Get(16);
        public static Bitmap rpane_links => Get(16);
        public static Bitmap rpane_notes => Get(16);
        public static Bitmap notes_personal_note => Get(16);
        public static Bitmap circle_up_btn => Get(16);
        public static Bitmap circle_down_btn => Get(16);
        public static Bitmap unlink => Get(16);
        public static Bitmap point_to_add_arrow => Get(16);
        public static Bitmap person_male_small => Get(16);
        public static Bitmap person_female_small => Get(16);
        public static Bitmap person_fact_male_small => Get(16);
        public static Bitmap person_fact_female_small => Get(16);
        public static Bitmap relation => Get(16);
        public static Bitmap place_small => Get(16);
        public static Bitmap source_small => Get(16);

        #endregion

        /// <summary>
        /// The size counts only when a name is first seen. A later call with the same name and
        /// another size returns the first bitmap.
        /// </summary>
        private static Bitmap Get(int size, [CallerMemberName] string name = null)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(name, out Bitmap image))
                {
                    image = new Bitmap(size, size);
                    Cache[name] = image;
                }
                return image;
            }
        }
    }
}
