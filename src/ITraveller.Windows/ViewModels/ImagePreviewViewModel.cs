/*
 * The preview pane follows the selected photo through ThumbnailImageChanged messages. It shows the
 * thumbnail at once, then swaps in the larger preview image when the dispatcher is idle. The
 * current photo drives its commands: viewing comments, setting the photo as its category's
 * thumbnail, toggling a notes entry pane and opening a full-screen window. Comments and the
 * category change go out through the shared event aggregator.
 */
using System;
using Caliburn.Micro;
using ITraveller.Domain;
using ITraveller.Windows.Messages;
using ITraveller.ApplicationLogic;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Threading;

namespace ITraveller.Windows.ViewModels
{
    public class ImagePreviewViewModel : Screen, IHandle<ThumbnailImageChanged>
    {
        public delegate void LoadImage();
        private Visibility _isCommentIconVisible;
        private BitmapImage _imageViewer;
        private Photo _photoToView;


        /// <summary>
        /// The notes pane starts hidden, so the first AddNotes call shows it.
        /// </summary>
        public ImagePreviewViewModel()
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            IsNoteEntryVisible = Visibility.Collapsed;
        }

        public Visibility IsCommentIconVisible
        {
            get
            {
                return _isCommentIconVisible;
            }
            set
            {
                _isCommentIconVisible = value;
                NotifyOfPropertyChange(() => IsCommentIconVisible);
            }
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

        public Photo CurrentPhoto()
        {
            return _photoToView;
        }

        /// <summary>
        /// A null photo changes no visible state but still clears the stored photo, so Comments
        /// then does nothing.
        /// </summary>
        public void Handle(ThumbnailImageChanged message)
        {
            _photoToView = message.GetCurrentPhoto();
            if (_photoToView != null)
            {
                // The comment icon shows only for a positive CommentCount; zero or less hides it.
                if (_photoToView.CommentCount>0)
                {
                    IsCommentIconVisible = Visibility.Visible;
                }
                else
                {
                    IsCommentIconVisible = Visibility.Collapsed;
                }

                // Fetches a thumbnail only when the photo lacks one, and keeps the returned photo
                // for the later preview load.
                if (_photoToView.ThumbnailImage==null)
                {
                    _photoToView = _photoToView.GetPhotoWithThumbnail();   
                }

                ImageViewer = _photoToView.ThumbnailImage;
                // SystemIdle is the lowest dispatcher priority, so the thumbnail renders first and
                // the slower preview load runs only when the UI thread is otherwise idle.
                ImageViewer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new LoadImage(LoadOrginalImage));                
            }

        }


        /// <summary>
        /// If no preview image is returned, the thumbnail stays on screen.
        /// </summary>
        public void LoadOrginalImage()
        {
            Photo photoWithPreview = _photoToView.GetPhotoWithPreviewImage();
            if (photoWithPreview.PreviewImage != null)
                ImageViewer = photoWithPreview.PreviewImage;
        }


        public void Comments()
        {
            if (_photoToView != null)
            {
                PhotoCommentsRequested message = new PhotoCommentsRequested(_photoToView);
                EventAggregatorContainer.EventAggregator.Publish(message);
            }
        }

        /// <summary>
        /// Points the photo's category at this photo, saves the category through CategoryService,
        /// then tells listeners about the new thumbnail.
        /// </summary>
        public void SetCategoryThumbNail()
        {
            LocalCategory category = _photoToView.Category;
            category.ThumbNailFromPhoto = _photoToView;
            
            CategoryService categoryService = new CategoryService();
            categoryService.UpdateCategory(category);
            EventAggregatorContainer.EventAggregator.Publish(new LocalCategoryThumbnailChanged(category));
            
        }

        #region NotesEntry

        private object _notesEntryView;

        public object NotesEntry
        {
            get { return _notesEntryView; }
            set
            {
                _notesEntryView = value;
                NotifyOfPropertyChange(() => NotesEntry);
            }
        }

        private Visibility _isNoteEntryVisible;
        public Visibility IsNoteEntryVisible
        {
            get
            {
                return _isNoteEntryVisible;
            }
            set
            {
                _isNoteEntryVisible = value;
                NotifyOfPropertyChange(() => IsNoteEntryVisible);
            }
        }
            
        /// <summary>
        /// Acts as a toggle. Each time the pane is shown it gets a new PhotoNotesEntryViewModel
        /// built with this preview, while hiding keeps the last one.
        /// </summary>
        public void AddNotes()
        {
            if (IsNoteEntryVisible == Visibility.Collapsed)
            {
                IsNoteEntryVisible = Visibility.Visible;
                NotesEntry = new PhotoNotesEntryViewModel(this);
            }
            else
            {
                IsNoteEntryVisible = Visibility.Collapsed;
            }
        }

        public void FullScreen()
        {
            PhotoFullScreenViewModel fullScreenViewModel = new PhotoFullScreenViewModel(_photoToView);
            var manager = new Caliburn.Micro.WindowManager();
            manager.Show(fullScreenViewModel);
        }
        #endregion NotesEntry
    }
}
