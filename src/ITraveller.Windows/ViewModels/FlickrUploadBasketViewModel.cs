/*
 * Keeps a basket of photos queued for upload to a Flickr set. The user drops photos in, edits the
 * title, description and privacy of the selected photo, removes entries, and saves the basket
 * through FlickrService. A FlickrSetChanged message from the shared event aggregator selects the
 * set and reloads the basket from the service, asking for confirmation first if there are unsaved
 * changes. Drops, edits and removals set _isDirty; Save or an accepted switch clears it.
 * removedPhotos holds deleted stored photos until Save sends them along with the basket. Drops and
 * Save do nothing until a message has selected a set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Windows.Messages;

namespace ITraveller.Windows.ViewModels
{
    /// <summary>
    /// Receives FlickrSetChanged messages through the aggregator it subscribes to in its
    /// constructor.
    /// </summary>
    public class FlickrUploadBasketViewModel : Screen, IHandle<FlickrSetChanged>
    {
        #region Fields

        /// <summary>
        /// True after any unsaved edit, drop or removal; Handle reads it to decide whether to ask
        /// before discarding the basket.
        /// </summary>
        private bool _isDirty;
        private string _flickrSetName;
        private string _flickrPhotoTitle;
        private string _flickrPhotoDescription;
        private bool _privateChecked;
        /// <summary>
        /// Stored photos taken out of the basket and marked Deleted; Save appends them to the
        /// photos it sends, then empties this list.
        /// </summary>
        private List<FlickrPhoto> removedPhotos = new List<FlickrPhoto>();
        /// <summary>
        /// Set only in Handle from a FlickrSetChanged message, so it stays null until the first
        /// message arrives.
        /// </summary>
        private FlickrSet _selectedFlickrSet;
        /// <summary>
        /// The photo that the editing properties write through to; while it is null, edits change
        /// only the backing fields.
        /// </summary>
        private FlickrPhoto _selectedFlickrPhoto;

        #endregion

        #region Constructor

        public FlickrUploadBasketViewModel()
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            _isDirty = false;
            MarkedForFlickrUpload = new ObservableCollection<FlickrPhoto>();
        }

        #endregion

        #region Properties

        public string FlickrSetName
        {
            get { return _flickrSetName;}
            set
            {
                _flickrSetName = value;
                NotifyOfPropertyChange(() => FlickrSetName);
            }
        }

        private Visibility _isPhotoDescriptionVisible;
        public Visibility IsPhotoDescriptionVisible
        {
            get { return _isPhotoDescriptionVisible; }
            set
            {
                _isPhotoDescriptionVisible = value;
                NotifyOfPropertyChange(() => IsPhotoDescriptionVisible);
            }
        }

        /// <summary>
        /// Cleared and refilled rather than replaced, so views bound to it keep the same collection
        /// instance.
        /// </summary>
        public ObservableCollection<FlickrPhoto> MarkedForFlickrUpload { get; private set; }

        public string FlickrPhotoTitle
        {
            get { return _flickrPhotoTitle; }
            set
            {
                _flickrPhotoTitle = value;
                // Every assignment marks the basket dirty, including the ones made by
                // ImageSelectionChanged and Save, so those callers restore or reset the flag
                // afterwards.
                _isDirty = true;
                if (_selectedFlickrPhoto !=null)
                {
                    _selectedFlickrPhoto.FlickrTitle = value;
                }
                NotifyOfPropertyChange(() => FlickrPhotoTitle);
            }
        }

        public string FlickrPhotoDescription
        {
            get { return _flickrPhotoDescription; }
            set
            {
                _flickrPhotoDescription = value;
                _isDirty = true;
                if (_selectedFlickrPhoto != null)
                {
                    _selectedFlickrPhoto.FlickrDescription = value;
                }
                NotifyOfPropertyChange(() => FlickrPhotoDescription);
            }
        }

        public bool PrivateChecked
        {
            get { return _privateChecked; }
            set
            {
                _privateChecked = value;
                _isDirty = true;
                if (_selectedFlickrPhoto != null)
                {
                    // The photo stores the opposite flag, so checking Private sets IsPublic to
                    // false.
                    _selectedFlickrPhoto.IsPublic = !value;
                }
                NotifyOfPropertyChange(() => PrivateChecked);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Shows the set's title, then asks the service for that set's marked photos and adds each
        /// one to the basket after loading its thumbnail. Callers clear the basket first, so it
        /// holds only this set's photos. A null result leaves the basket empty.
        /// </summary>
        private async void LoadPhotosToUpload(FlickrSet flickrSet)
        {
            FlickrSetName = flickrSet.FlickrSetTitle;
            var flickrService = new FlickrService();
            var photosToLoad = await flickrService.GetAllPhotoMarkedForFlickrUpload(flickrSet);
            if (photosToLoad == null) return;
            var observablePhotos = photosToLoad.ToObservable();
            observablePhotos.Subscribe(p =>
            {
                p.LoadThumbnail();
                // Loaded photos are marked Updated so that saving them again writes back the stored
                // entries.
                p.EntityStatus = EntityStatus.Updated;
                MarkedForFlickrUpload.Add(p);
            });
        }

        #endregion

        #region User Actions

        public void PhotoDropped(DragEventArgs e)
        {
            // Drag data that is not a Photo gives null here, so such drops are ignored.
            var droppedData = e.Data.GetData(typeof (Photo)) as Photo;
            if (droppedData != null && _selectedFlickrSet != null)
            {
                // A dropped photo starts with the source photo's title and description.
                // IsNewlyAdded and EntityStatus.Added let RemoveFromBasket and the save tell it
                // apart from stored photos. Drops are accepted only once a set is selected, since
                // its id is read from _selectedFlickrSet.
                var flickredPhoto = new FlickrPhoto
                                        {
                                            FlickredPhoto = droppedData,
                                            FlickrDescription = droppedData.Description,
                                            FlickrTitle = droppedData.Title,
                                            FlickrSetId = _selectedFlickrSet.FlickrSetId,
                                            IsNewlyAdded = true, 
                                            EntityStatus = EntityStatus.Added
                                        };
                flickredPhoto.LoadThumbnail();
                MarkedForFlickrUpload.Add(flickredPhoto);
                NotifyOfPropertyChange(() => MarkedForFlickrUpload);
                _isDirty = true;
            }
        }

        public void ImageSelectionChanged(object selectedPhoto)
        {
            // Any object that is not a FlickrPhoto clears the selection, and the editing fields
            // keep their last values. Showing a photo's values is no edit, so the dirty flag is
            // kept as it was.
            _selectedFlickrPhoto = selectedPhoto as FlickrPhoto;
            if (_selectedFlickrPhoto!=null)
            {
                // The setters below also write the same values back into the photo, which leaves
                // it unchanged.
                var isDirty = _isDirty;
                FlickrPhotoTitle = _selectedFlickrPhoto.FlickrTitle;
                FlickrPhotoDescription = _selectedFlickrPhoto.FlickrDescription;
                PrivateChecked = !_selectedFlickrPhoto.IsPublic;
                _isDirty = isDirty;
            }
        }

        public void RemoveFromBasket()
        {
            var selectedPhotoTemp = _selectedFlickrPhoto;
            // A photo that came from the store is kept in removedPhotos so that Save can delete
            // its stored entry; a newly dropped photo has no stored entry and is simply discarded.
            if (selectedPhotoTemp!=null)
            {
                if (selectedPhotoTemp.IsNewlyAdded)//If the item is not yet saved.
                {
                    MarkedForFlickrUpload.Remove(selectedPhotoTemp);//Remove from the observable list
                }
                else
                {
                    MarkedForFlickrUpload.Remove(selectedPhotoTemp);
                    selectedPhotoTemp.EntityStatus = EntityStatus.Deleted; 
                    removedPhotos.Add(selectedPhotoTemp);//This is to be deleted.
                }
                // Clearing the selection stops later edits to the title or description from
                // changing the removed photo.
                _selectedFlickrPhoto = null;
                _isDirty = true;
            }
        }

        public void Save()
        {
            if (_selectedFlickrSet == null) return;
            var flickrService = new FlickrService();
            // The basket is copied so that removed photos can be appended without touching the
            // bound collection. For example, 3 photos in the basket and 1 removed gives 4 entries
            // sent, one of them with status Deleted.
            var photosToSave = MarkedForFlickrUpload.ToList();
            if (photosToSave == null) photosToSave = new List<FlickrPhoto>();
            photosToSave.AddRange(removedPhotos);
            flickrService.SaveUploadMarkedPhotos(photosToSave);
            MarkedForFlickrUpload.Clear();
            removedPhotos.Clear();
            // These setters set _isDirty, which is why the flag is cleared last.
            // _selectedFlickrSet is kept, so drops into the emptied basket still go to the same
            // set.
            FlickrPhotoTitle = string.Empty;
            FlickrPhotoDescription = string.Empty;
            FlickrSetName = string.Empty;
            _isDirty = false;
        }

        public void HideDescriptionPanel()
        {
            IsPhotoDescriptionVisible = Visibility.Hidden;
        }

        public void Handle(FlickrSetChanged message)
        {
            // With unsaved changes the user decides. No leaves the basket, removals and current
            // set untouched. Yes discards them and reloads from the message's set.
            if (_isDirty)
            {
                var theResult = MessageBox.Show("Do you want to proceed without saving your changes?", 
                    "Save Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question); 
                if (theResult == MessageBoxResult.Yes)
                {
                    _isDirty = false;
                    _selectedFlickrSet = message.GetFlickrSet();
                    removedPhotos.Clear();
                    MarkedForFlickrUpload.Clear();
                    LoadPhotosToUpload(_selectedFlickrSet);
                }
            }
            else
            {
                // Without unsaved changes, the basket is reloaded only when this comparison
                // reports a difference.
                if (!message.Equals(_selectedFlickrSet))
                {
                    _selectedFlickrSet = message.GetFlickrSet();
                    MarkedForFlickrUpload.Clear();
                    LoadPhotosToUpload(_selectedFlickrSet);
                }
            }
        } 
        #endregion
    }
}
