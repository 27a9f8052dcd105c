/*
 * A collection view that gets its presenter injected and runs the Media_ViewDetails command when
 * details are requested.
 */
using FTM.UI.Common;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.UI.MediaModule.Views
{
    class MediaCollectionView : CollectionView, IMediaCollectionView
    {
        private MediaCollectionViewPresenter _presenter;

        [CreateNew]
        public MediaCollectionViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                // Points the presenter back at this view.
                _presenter.View = this;
            }
        }
        override protected void ViewDetails()
        {
            _presenter.WorkItem.Commands["Media_ViewDetails"].Execute();
        }
    }
}
