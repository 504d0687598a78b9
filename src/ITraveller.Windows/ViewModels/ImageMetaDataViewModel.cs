/*
 * ImageMetaDataViewModel is an ILeftPainView that tracks the photo in the thumbnail viewer: it
 * subscribes itself to the shared event aggregator and, on each ThumbnailImageChanged, awaits the
 * photo's metadata and replaces the whole list.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using ITraveller.Windows.Messages;
using System;
using ITraveller.Utils;
using ITraveller.Domain;

namespace ITraveller.Windows.ViewModels
{
    public class ImageMetaDataViewModel : PropertyChangedBase, IHandle<ThumbnailImageChanged>, ILeftPainView
    {
        #region Properties

        private List<PhotoMetaData> _photoMetadataList;
        public List<PhotoMetaData> PhotoMetadataList
        {
            get { return _photoMetadataList; }
            set 
            {
                // The list is swapped as a whole rather than edited, so this property-change
                // notification is what makes the view redraw it.
                _photoMetadataList = value;
                NotifyOfPropertyChange(() => PhotoMetadataList);
            }
        }
        #endregion

        #region Constructors
        public ImageMetaDataViewModel()
        {
            // Subscribing in the constructor means each instance receives messages from the moment
            // it exists.
            EventAggregatorContainer.EventAggregator.Subscribe(this);
        }
        #endregion

        #region EventHandlers
        public async void Handle(ThumbnailImageChanged message)
        {
            Photo photo = message.GetCurrentPhoto();
            this.PhotoMetadataList = await photo.GetMetaData();
        }
        #endregion

        public override string ToString()
        {
            return "Z";
        }
    }
}
