/*
 * Keeps a basket of photos queued for upload to one Facebook album. The basket is fed by
 * drag-and-drop and by the entries FacebookService already holds for that album. Each entry
 * carries an EntityStatus: Added for drops, Updated for loaded entries, Deleted for removed stored
 * entries. Save hands the basket and the removed entries to SavePhotosForFacebookUpload as one
 * list. A FacebookAlbumChanged message sets the current album and reloads the basket, and until
 * one arrives, drops and saves are ignored. Drops, removals and description edits set _isDirty,
 * which decides whether switching albums first asks the user to discard changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Windows.Messages;
using ITraveller.Windows.Properties;
using Caliburn.Micro;

namespace ITraveller.Windows.ViewModels
{
    public class FacebookUploadBasketViewModel : Screen, IHandle<FacebookAlbumChanged>
    {
        #region Constructor
        /// <summary>
        /// Subscribes to the shared event aggregator so that album changes reach Handle; the basket
        /// starts empty and clean.
        /// </summary>
        public FacebookUploadBasketViewModel()
        {
            _isDirty = false;
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            MarkedForFacebookUpload = new ObservableCollection<FacebookPhoto>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The setter is private, so the same bound collection instance is cleared and refilled
        /// rather than replaced.
        /// </summary>
        public ObservableCollection<FacebookPhoto> MarkedForFacebookUpload
        {
            get;
            private set;
        }
        private string _albumName;
        public string AlbumName
        {
            get
            {
                return _albumName;
            }
            set
            {
                _albumName = value;
                NotifyOfPropertyChange(() => AlbumName);
            }
        }
        private string _facebookPhotoDescription;
        /// <summary>
        /// Every assignment writes through to the selected entry's Description and sets _isDirty,
        /// including the one ImageSelectionChanged makes, so merely selecting a photo marks the
        /// basket dirty.
        /// </summary>
        public string FacebookPhotoDescription
        {
            get
            {
                return _facebookPhotoDescription;
            }
            set
            {
                _facebookPhotoDescription = value;
                _isDirty = true;
                if (_selectedFacebookPhoto != null)
                    _selectedFacebookPhoto.Description = value;

                NotifyOfPropertyChange(() => FacebookPhotoDescription);
            }
        }
        #endregion

        #region Privates
        /// <summary>
        /// Loaded photos are marked Updated, so saving writes them back as existing entries.
        /// </summary>
        public void LoadPhotosToUpload(FacebookAlbum album)
        {
            AlbumName = album.AlbumName;
            // Cleared first so that reloading does not append to entries left from the previous
            // album.
            MarkedForFacebookUpload.Clear();
            FacebookService service = new FacebookService();
            List<FacebookPhoto> photos = service.GetFacebookMarkedPhotos(album);
            var items = photos.ToObservable();
            // Each stored photo is pushed through this subscription in list order; the instance
            // returned by LoadThumbnail is the one added.
            items.Subscribe(fa =>
            {
                fa = fa.LoadThumbnail();
                fa.EntityStatus = EntityStatus.Updated;
                MarkedForFacebookUpload.Add(fa);
            });
        }
        #endregion

        #region Public
        /// <summary>
        /// Drops are accepted only once an album is selected; the new entry is tagged Added and
        /// belongs to that album.
        /// </summary>
        public void PhotoDropped(DragEventArgs e)
        {
            // Only data dragged as a Photo object is accepted; any other drag content yields null
            // and the drop is ignored.
            Photo photo = e.Data.GetData(typeof(Photo)) as Photo;
            if (photo != null && _selectedFacebookAlbum != null)
            {
                var facebookPhoto = new FacebookPhoto();
                // The new entry reuses the source photo's ImageID as its Id and copies its
                // description; IsNewlyAdded later lets RemoveFromBasket drop it without recording
                // a deletion.
                facebookPhoto.Id = photo.ImageID;
                facebookPhoto.FacebookedPhoto = photo;
                facebookPhoto.Description = photo.Description;
                facebookPhoto.AlbumId = _selectedFacebookAlbum.Id;
                facebookPhoto.IsNewlyAdded = true;
                facebookPhoto.EntityStatus = EntityStatus.Added;
                facebookPhoto.LoadThumbnail();

                MarkedForFacebookUpload.Add(facebookPhoto);
                _isDirty = true;
            }
        }

        private FacebookPhoto _selectedFacebookPhoto;
        /// <summary>
        /// A null or non-FacebookPhoto selection clears the selected entry but leaves the
        /// description box as it was.
        /// </summary>
        public void ImageSelectionChanged(object selectedPhoto)
        {
            _selectedFacebookPhoto = selectedPhoto as FacebookPhoto;
            if (_selectedFacebookPhoto != null)
            {
                // This goes through the property setter, which writes the same text back to the
                // entry and sets _isDirty.
                FacebookPhotoDescription = _selectedFacebookPhoto.Description;
            }
        }

        /// <summary>
        /// Stored entries taken out of the basket, held as Deleted until the next Save sends them;
        /// emptied by Save and when the user discards changes on an album switch.
        /// </summary>
        List<FacebookPhoto> removedPhotos = new List<FacebookPhoto>();
        /// <summary>
        /// A newly dropped entry was never stored, so it is only taken off the list; a stored entry
        /// is also tagged Deleted and remembered. Either way the selection is cleared, so a
        /// repeated call does nothing until another photo is selected.
        /// </summary>
        public void RemoveFromBasket()
        {
            FacebookPhoto selectedPhoto = _selectedFacebookPhoto;
            if (selectedPhoto != null)
            {
                if (!selectedPhoto.IsNewlyAdded)
                {
                    MarkedForFacebookUpload.Remove(selectedPhoto);
                    selectedPhoto.EntityStatus = EntityStatus.Deleted;
                    removedPhotos.Add(selectedPhoto);
                }
                else
                {
                    MarkedForFacebookUpload.Remove(selectedPhoto);
                }

                _selectedFacebookPhoto = null;
                _isDirty = true;
            }
        }

        public void Save()
        {
            if (_selectedFacebookAlbum == null)
                return;

            FacebookService service = new FacebookService();
            // For example, 3 basket entries plus 1 removed entry give a 4-item list, each item
            // carrying its own EntityStatus.
            List<FacebookPhoto> list = MarkedForFacebookUpload.ToList();
            if (list == null)
                list = new List<FacebookPhoto>();

            list.AddRange(removedPhotos);

            service.SavePhotosForFacebookUpload(list);

            // After saving, the basket stays empty until the next FacebookAlbumChanged reloads it.
            MarkedForFacebookUpload.Clear();
            removedPhotos.Clear();
            // The description setter sets _isDirty, so the flag must be cleared after this line,
            // not before.
            FacebookPhotoDescription = string.Empty;
            _isDirty = false;
        }

        #endregion

        #region Messages

        private bool _isDirty;
        private FacebookAlbum _selectedFacebookAlbum;

        /// <summary>
        /// When the basket is dirty, a No answer keeps the current album, basket and pending
        /// removals unchanged. In the clean branch removedPhotos needs no clearing, because any
        /// removal sets _isDirty and Save empties the list.
        /// </summary>
        public void Handle(FacebookAlbumChanged message)
        {
            if (_isDirty)
            {
                if (MessageBox.Show("Do you want to proceed without saving your changes?", "Save Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _isDirty = false;
                    // Pending removals belong to the album being left.
                    removedPhotos.Clear();
                    MarkedForFacebookUpload.Clear();
                    _selectedFacebookAlbum = message.GetSelectedAlbum();
                    LoadPhotosToUpload(message.GetSelectedAlbum());
                }
            }
            else
            {
                MarkedForFacebookUpload.Clear();
                _selectedFacebookAlbum = message.GetSelectedAlbum();
                LoadPhotosToUpload(message.GetSelectedAlbum());
            }
        }
        #endregion
    }
}
