namespace FTM.UI.MediaModule
{
    /// <summary>
    /// The tab shown in the right pane of the collection workspace.
    /// </summary>
    public enum NavViews
    {
        Blank,
        Facts,
        Links,
        Notes
    }

    /// <summary>
    /// The tab shown in the bottom pane of the details workspace.
    /// </summary>
    public enum ActiveBottomView
    {
        None,
        PeoplePlaces,
        Notes
    }

    /// <summary>
    /// The lists of the collection's left pane. The first five are the rows of its combo box, in
    /// order; History is the second stack.
    /// </summary>
    public enum MediaListFilterType
    {
        All = 0,
        MediaCategory = 1,
        MasterSource = 2,
        LinkedPerson = 3,
        ImmediateFamily = 4,
        History = 5
    }
}
