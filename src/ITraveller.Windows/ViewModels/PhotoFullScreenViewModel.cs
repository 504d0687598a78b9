/*
 * A full-screen viewer for one photo. It shows the preview image right away when the photo has
 * one. Otherwise it shows the thumbnail first and loads the preview at idle dispatcher priority,
 * the same way the preview pane does.
 */
using Caliburn.Micro;
using ITraveller.Domain;
using System.Windows.Media.Imaging;

namespace ITraveller.Windows.ViewModels
{
    public class PhotoFullScreenViewModel:PropertyChangedBase
    {
        public delegate void LoadImage();
        private Photo _photoToView;
        private BitmapImage _imageViewer;

        /// <summary>
        /// The photo must not be null, since its PreviewImage is read at once.
        /// </summary>
        public PhotoFullScreenViewModel(Photo photo)
        {
            _photoToView = photo;

            if (photo.PreviewImage != null)
            {
                ImageViewer = photo.PreviewImage;
            }
            else
            {
                if (_photoToView.ThumbnailImage==null)
                {
                    _photoToView = _photoToView.GetPhotoWithThumbnail();   
                }

                ImageViewer = _photoToView.ThumbnailImage;
                // Queued at SystemIdle so the window appears with the thumbnail before the slower
                // preview fetch runs.
                ImageViewer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new LoadImage(LoadOrginalImage));             
            }

           
        }


        public void LoadOrginalImage()
        {
            Photo photoWithPreview = _photoToView.GetPhotoWithPreviewImage();
            if (photoWithPreview.PreviewImage != null)
                ImageViewer = photoWithPreview.PreviewImage;
        }

        public BitmapImage ImageViewer
        {
            get
            {
                return _imageViewer;
            }
            set
            {
                _imageViewer = value;
                NotifyOfPropertyChange(() => ImageViewer);
            }
        }


    }
}
