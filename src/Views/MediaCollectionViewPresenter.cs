/*
 * Presenter for the media collection view; it adds no members to the generic Presenter base.
 */
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.MediaModule.Views
{
    class MediaCollectionViewPresenter : Presenter<IMediaCollectionView>
    {
    }
}
