/*
 * Edits the title and description of the photo currently shown in the preview, reading and writing
 * straight through to ImagePreviewViewModel.CurrentPhoto() rather than keeping its own copy. When
 * a ThumbnailImageChanged message arrives, it re-announces all four properties so bindings re-read
 * them from whatever photo is current at that moment. SaveNotes persists that photo, and Close
 * only hides the notes panel.
 */
using System.Windows;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Windows.Messages;
using ITraveller.Utils.Logging;
using Caliburn.Micro;
using System.Reactive.Linq;

namespace ITraveller.Windows.ViewModels
{
    /// <summary>
    /// View model for photo notes entry control
    /// </summary>
    public class PhotoNotesEntryViewModel : PropertyChangedBase, IHandle<ThumbnailImageChanged>
    {
        #region Fields

        private Photo _currentPhoto;
        /// <summary>
        /// Every property getter and setter dereferences this view model's current photo, so it
        /// must have one before bindings read them.
        /// </summary>
        private ImagePreviewViewModel _previewViewModel;

        #endregion

        #region Notify Properties

        private string _title;
        private string _description;
        private string _name;
        private string _photoPath;

        #endregion

        #region Constructor
        
        public PhotoNotesEntryViewModel(ImagePreviewViewModel previewViewModel)
        {
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            _previewViewModel = previewViewModel;
        }

        #endregion

        #region Properties


        public string Title
        {
            get
            {
                return _previewViewModel.CurrentPhoto().Title;
            }
            set
            {
                // The edit lands on the photo object immediately and reaches storage only when
                // SaveNotes runs.
                _title = value;
                _previewViewModel.CurrentPhoto().Title = _title;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public string Description
        {
            get
            {
                return _previewViewModel.CurrentPhoto().Description;
            }
            set
            {
                _description = value;
                _previewViewModel.CurrentPhoto().Description = _description;
                NotifyOfPropertyChange(() => Description);
            }
        }

        public string PhotoName
        {
            get
            {
                return _previewViewModel.CurrentPhoto().ImageName;
            }
            // Only raises the change notice, and the getter never reads the stored value.
            private set
            {
                _name = value;
                NotifyOfPropertyChange(() => PhotoName);
            }
        }

        public string PhotoPath
        {
            get
            {
                return _previewViewModel.CurrentPhoto().ImagePath;
            }
            private set
            {
                _photoPath = value;
                NotifyOfPropertyChange(() => PhotoPath);
            }
        }
              
        #endregion

        #region Commands

        public void SaveNotes()
        {
            PhotoService photoService = new PhotoService();
            // Saves whatever the current photo holds, including edits already written by the Title
            // and Description setters.
            photoService.UpdatePhoto(_previewViewModel.CurrentPhoto());
            _previewViewModel.IsNoteEntryVisible = Visibility.Collapsed;
        }

        public void Close()
        {
            // Hides the panel without saving, and edits already made stay on the in-memory photo.
            _previewViewModel.IsNoteEntryVisible = Visibility.Collapsed;
        }


        #endregion

        public void Handle(ThumbnailImageChanged message)
        {
            // The message's photo is not read here.
            NotifyOfPropertyChange(() => Title);
            NotifyOfPropertyChange(() => Description);
            NotifyOfPropertyChange(() => PhotoName);
            NotifyOfPropertyChange(() => PhotoPath);
        }
    }
}
