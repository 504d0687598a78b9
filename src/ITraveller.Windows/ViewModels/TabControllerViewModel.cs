/*
 * Tabs are hosted as a Caliburn conductor with one active item. Each message type from the shared
 * event aggregator maps to one tab view model, created on its first message and reused after that.
 * Only the creating message is forwarded directly, and later messages just reactivate the existing
 * tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ITraveller.Windows.Messages;
using System.Windows;

namespace ITraveller.Windows.ViewModels
{
    public class TabControllerViewModel : Conductor<IScreen>.Collection.OneActive, IHandle<ThumbnailImageChanged>, IHandle<FlickrSetChanged>, IHandle<FacebookAlbumChanged>, IHandle<PhotoCommentsRequested>, IHandle<SearchPhotoRequest>, IHandle<NewCommentsAdded>
    {

        /// <summary>
        /// One instance per tab type; each stays null until its first message and then lives as
        /// long as the conductor.
        /// </summary>
        private ImagePreviewViewModel _imageViewer;
        private FlickrUploadBasketViewModel _flickrUploadBasket;
        private FacebookUploadBasketViewModel _facebookUploadBasket;
        private PhotoCommentsViewModel _photoCommentsViewModel;
        private PhotoSearchViewModel _photoSearchViewModel;
        private PhotoCommentUpdatesViewModel _photoCommentsUpdateView;

        public TabControllerViewModel()
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            TabItems = new ObservableCollection<object>();
        }


        public ObservableCollection<object> TabItems { get; set; }

        #region Events

        /// <summary>
        /// The preview is created and fed only on the first message. After that it gets thumbnail
        /// changes through its own aggregator subscription.
        /// </summary>
        public void Handle(ThumbnailImageChanged message)
        {
            if (_imageViewer == null)
            {
                _imageViewer = new ImagePreviewViewModel();
                _imageViewer.DisplayName = "Preview";
                _imageViewer.Handle(message);
            }


            // A preview missing from Items, on first creation or after its tab was closed, is
            // always activated. An open preview comes to the front only when the message sets
            // IsActivate.
            if (!Items.Contains(_imageViewer))
            {
                ActivateItem(_imageViewer);
            }
            else
            {
                if (message.IsActivate)
                {
                    ActivateItem(_imageViewer);
                }
            }
        }

        /// <summary>
        /// Unlike the preview, this tab and the ones below are activated on every message, bringing
        /// them to the front each time.
        /// </summary>
        public void Handle(FlickrSetChanged message)
        {
            if (_flickrUploadBasket == null)
            {
                _flickrUploadBasket = new FlickrUploadBasketViewModel();
                _flickrUploadBasket.DisplayName = "Flickr Set Upload Queue";
                _flickrUploadBasket.Handle(message);
            }

            ActivateItem(_flickrUploadBasket);
        }

        public void Handle(FacebookAlbumChanged message)
        {
            if (_facebookUploadBasket == null)
            {
                _facebookUploadBasket = new FacebookUploadBasketViewModel();
                _facebookUploadBasket.DisplayName = "Facebook Album Upload Queue";
                _facebookUploadBasket.Handle(message);
            }

            ActivateItem(_facebookUploadBasket);
        }

        public void Handle(PhotoCommentsRequested message)
        {
            if (_photoCommentsViewModel == null)
            {
                _photoCommentsViewModel = new PhotoCommentsViewModel();
                _photoCommentsViewModel.DisplayName = "Comments";
                _photoCommentsViewModel.Handle(message);
            }

            ActivateItem(_photoCommentsViewModel);
        }

        public void Handle(SearchPhotoRequest message)
        {
            if (_photoSearchViewModel == null)
            {
                _photoSearchViewModel = new PhotoSearchViewModel();
                _photoSearchViewModel.DisplayName = "Search Result";
                _photoSearchViewModel.Handle(message);
            }

            ActivateItem(_photoSearchViewModel);
        }


        public void Handle(NewCommentsAdded message)
        {
            if (_photoCommentsUpdateView == null)
            {
                _photoCommentsUpdateView = new PhotoCommentUpdatesViewModel();
                _photoCommentsUpdateView.DisplayName = "Updates";
                _photoCommentsUpdateView.Handle(message);
            }            
            ActivateItem(_photoCommentsUpdateView);
        }
        #endregion
    }
}
