/*
 * Runs a photo search when a SearchPhotoRequest arrives on the shared event aggregator and fills
 * PhotoSearchResult with the matches, each given a thumbnail. IsVisibleStatus shows a busy
 * indicator from the start of a search until the result sequence completes. Double-clicking a
 * result publishes a ThumbnailImageChanged message with IsActivate set.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ITraveller.Windows.Messages;
using ITraveller.Domain;
using System.Reactive.Linq;
using ITraveller.ApplicationLogic;
using System.Windows;
using Caliburn.Micro;

namespace ITraveller.Windows.ViewModels
{
    public class PhotoSearchViewModel : Screen, IHandle<SearchPhotoRequest>
    {
        #region Constructor
        public PhotoSearchViewModel()
        {
            PhotoSearchResult = new ObservableCollection<Photo>();
            EventAggregatorContainer.EventAggregator.Subscribe(this);

            // The indicator starts hidden and is shown only while a search runs.
            IsVisibleStatus = Visibility.Collapsed;
        }
        #endregion

        #region Properties
        
        public ObservableCollection<Photo> PhotoSearchResult
        {
            get;
            set;
        }

        private Visibility _isVisibleStatus;
        public Visibility IsVisibleStatus
        {
            get
            {
                return _isVisibleStatus;
            }
            set
            {
                _isVisibleStatus = value;
                NotifyOfPropertyChange(() => IsVisibleStatus);
            }
        }
        #endregion

        #region Private Methods

        private async void SearchForPhoto(string searchString)
        {
            // Earlier results are cleared and the indicator shown before the await, so each
            // request replaces the list rather than extending it.
            PhotoSearchResult.Clear();
            IsVisibleStatus = Visibility.Visible;
            SearchPhotoService service = new SearchPhotoService();
            var list = await service.SearchForPhoto(searchString);
            var photos = list.ToObservable();
            // Each photo is added through Dispatcher.Invoke at Background priority. The completion
            // callback hides the indicator after the last one; an empty result list completes at
            // once and hides it immediately.
            photos.Subscribe(p => Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action<Photo>(AddPhotoToCollection), p),
                            () => { IsVisibleStatus = Visibility.Collapsed; });
        }

        private void AddPhotoToCollection(Photo photo)
        {
            photo = photo.GetPhotoWithThumbnail();
            PhotoSearchResult.Add(photo);
        }
        #endregion

        #region Public Methods

        public void ClearResult()
        {
            PhotoSearchResult.Clear();
        }

        public void MouseDoubeClicked(object photo)
        {
            // A null or non-Photo item publishes nothing.
            Photo selectedPhoto = photo as Photo;
            if (selectedPhoto != null)
            {
                EventAggregatorContainer.EventAggregator.Publish(new ThumbnailImageChanged(selectedPhoto) { IsActivate = true });
            }
        }
        #endregion

        public void Handle(SearchPhotoRequest message)
        {
            SearchForPhoto(message.GetSearchString());
        }

     }
}
