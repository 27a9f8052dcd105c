namespace FTM.UI.MediaModule.Views
{
    /// <summary>
    /// The collection workspace frame; its presenter needs no members of it.
    /// </summary>
    public interface IMediaCollectionView
    {
    }
}
