using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Windows.Messages;
using Microsoft.Win32;
using ITraveller.Utils;
using ITraveller.Utils.Logging;
using Caliburn.Micro;
using ITraveller.Utils.Exceptions;
using System.Linq;
using System.Reactive.Linq;

namespace ITraveller.Windows.ViewModels
{
    /// <summary>
    /// View model for image thumbnail control
    /// </summary>
    public class ImageThumbnailViewModel : PropertyChangedBase, IHandle<LocalCategoryChanged>,IHandle<PhototsAddedToExistingCategory>
    {
        #region Fields

        private ILogger _logger;
        private IShellView _shellView;
       
        private LocalCategory _currentCategory;
        /// <summary>
        /// Holds the current selection. Its preview image is emptied when the selection moves away,
        /// and Delete acts on it.
        /// </summary>
        private Photo _selectedPhoto;

        #endregion

        #region Constructor

        public ImageThumbnailViewModel(IShellView shellView)
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            Thumbnails = new ObservableCollection<Photo>(new List<Photo>());
            _logger = Logger.DefaultLogger;
            _shellView = shellView;
        }

        #endregion

        #region OC 

        public ObservableCollection<Photo> Thumbnails { get; private set; }

        #endregion

        #region Startup/Loading

        /// <summary>
        /// To update the image thumbnails based on change in category
        /// </summary>
        /// <param name="message"></param>
        public void Handle(LocalCategoryChanged message)
        {
            try
            {
                // Cleared before loading so thumbnails of the previous category never mix with the
                // new one's.
                Thumbnails.Clear();
                _currentCategory = message.GetCurrentCategory();
                LoadPhotosInCategory(_currentCategory);
            }
            catch (System.Exception ex)
            {
                _logger.LogInfo("Error while handling LocalCategoryChanged in ImageThumbNailViewModel");
                _logger.LogError(ex);
                MessageBox.Show("Oops something is wrong, pls contact the author");
            }
        }

        public void Handle(PhototsAddedToExistingCategory message)
        {
            // Only the category on screen gets new thumbnails. Other categories, or all of them
            // when none is shown yet, pick up their photos when they are next loaded.
            if (_currentCategory != null && _currentCategory.Equals(message.GetCategory()))
            {
                // The selection, if any, is cleared here, and the empty completion callback below
                // means no thumbnail is selected automatically afterwards.
                if (_selectedPhoto != null)
                {
                    _selectedPhoto.EmptyPreviewImage();
                }
                _selectedPhoto = null;
                List<Photo> newPhotos = message.GetNewPhotos();
                IObservable<Photo> Photos = newPhotos.ToObservable();
                // Each photo is added through the dispatcher at Background priority, so thumbnail
                // loading yields to input and rendering.
                Photos.Subscribe(p => Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action<Photo>(AddThumbnailToCollection), p), () => { });
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and exceptions raised inside it do
        /// not reach the try/catch in Handle, so it has its own.
        /// </summary>
        public async void LoadPhotosInCategory(LocalCategory category)
        {
            try
            {
                PhotoService photoService = new PhotoService();
                List<Photo> photosInCategory = await photoService.GetPhotosByCategory(category);
                // Only the last category asked for is shown, once, even when an earlier load
                // finishes later.
                if (!category.Equals(_currentCategory)) return;
                Thumbnails.Clear();
                IObservable<Photo> Photos = photosInCategory.ToObservable();
                // UpdateSelection runs on completion, after every thumbnail has been added.
                Photos.Subscribe(p => Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action<Photo>(AddThumbnailToCollection),p), UpdateSelection);
            }
            catch (System.Exception ex)
            {
                _logger.LogInfo("Error while loading photos in ImageThumbNailViewModel");
                _logger.LogError(ex);
                MessageBox.Show("Oops something is wrong, pls contact the author");
            }
        }

        private void AddThumbnailToCollection(Photo photo)
        {
            // The collection holds the instance returned with its thumbnail, not the one passed
            // in.
            photo = photo.GetPhotoWithThumbnail();
            Thumbnails.Add(photo);
        }

        #endregion

        #region Callback from view
        
        /// <summary>
        /// fires when a thumbnail is selected
        /// </summary>
        public void ThumbnailSelectionChanged(object selectedItem)
        {
            // A null or non-Photo selection sets _selectedPhoto to null without publishing anything.
            Photo photo = selectedItem as Photo;
            if (_selectedPhoto==null)
                _selectedPhoto = photo;
            else
            {
                // The previous preview image is released first, so only the selected photo keeps
                // one loaded.
                _selectedPhoto.EmptyPreviewImage();
                _selectedPhoto = photo;
            }
            if (photo != null)
            {
                EventAggregatorContainer.EventAggregator.Publish(new ThumbnailImageChanged(photo));
            }
        }


        public void KeyUpHappened(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                PhotoService photoService = new PhotoService();
                string errorMessage = string.Empty;
                try
                {
                    // A PhotoQueueRemovalException from this call marks a photo queued for upload.
                    // Its message is then put into the confirmation prompt.
                    photoService.RemovePhoto(_selectedPhoto, false);
                }
                catch (PhotoQueueRemovalException ex)
                {
                    errorMessage = ex.Message;
                }
                if (string.IsNullOrEmpty(errorMessage))
                {
                    // Ask for confirmation
                    if (MessageBox.Show(
                        "Do you really want to remove this photo",
                        "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                        MessageBoxResult.Yes)
                    {
                        // Removal with true runs only after the user answers Yes, and the
                        // thumbnail is dropped afterwards.
                        photoService.RemovePhoto(_selectedPhoto, true);
                        Thumbnails.Remove(_selectedPhoto);
                    }
                }
                else
                {
                    errorMessage = string.Format("{0} .The photo will get removed from the queue. Do you want to proceed with deletion",errorMessage);
                    // Ask for confirmation
                    if (MessageBox.Show(
                        errorMessage,
                        "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                        MessageBoxResult.Yes)
                    {
                        photoService.RemovePhoto(_selectedPhoto,true);
                        Thumbnails.Remove(_selectedPhoto);
                    }
                }
            }
        }

        #endregion

        private void UpdateSelection()
        {
            // Picks the first thumbnail only when nothing is selected, so an existing selection is
            // kept.
            if (_selectedPhoto == null && Thumbnails.Count > 0)
            {
                ThumbnailSelectionChanged(Thumbnails[0]);
            }
        }
    }
}
