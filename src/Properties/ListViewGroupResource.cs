using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace FTM.UI.MediaModule.Properties
{
    /// <summary>
    /// A list view group as the .resx files store it. Mono leaves the item collection of a
    /// deserialized empty ListViewGroup null, and adding such a group to a ListView throws, so
    /// the designer resources hold this holder instead and deserialization hands back a new group.
    /// </summary>
    [Serializable]
    internal sealed class ListViewGroupResource : IObjectReference
    {
        private string header;
        private string name;

        public object GetRealObject(StreamingContext context)
        {
            return new ListViewGroup(this.header, HorizontalAlignment.Left) { Name = this.name };
        }
    }
}
