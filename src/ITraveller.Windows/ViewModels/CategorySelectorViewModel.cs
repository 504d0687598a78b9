/*
 * Collects the files from a drag-and-drop, proposes a category name from their folder, and saves
 * them as photos into either a new category or one picked from the existing list. The constructor
 * keeps the drop event, fills NewCategoryName and starts loading categories asynchronously, and
 * Save later re-reads the file list from that same event. After saving, it publishes
 * NewCategoryCreated or PhototsAddedToExistingCategory through the shared event aggregator so
 * other view models can refresh.
 */
using System.Collections.Generic;
using System.Windows;
using ITraveller.Domain;
using ITraveller.Windows.Messages;
using System.Linq;
using Caliburn.Micro;
using ITraveller.ApplicationLogic;

namespace ITraveller.Windows.ViewModels
{
    /// <summary>
    /// this viewmodel chooses the category that dropped photos are saved into
    /// </summary>
    public class CategorySelectorViewModel : PropertyChangedBase  
    {
        #region Fields

        /// <summary>
        /// Kept from the constructor because Save reads the dropped file list from it rather than
        /// from a copy.
        /// </summary>
        private DragEventArgs _droppedEvent;        
        /// <summary>
        /// Filled by Save each time it runs.
        /// </summary>
        private string[] _filesDropped;

        #endregion

        #region Properties

        private string _newCategoryName;

        public string NewCategoryName
        {
            get
            {
                return _newCategoryName;
            }
            set
            {
                _newCategoryName = value;
                NotifyOfPropertyChange(() => NewCategoryName);
            }
        }

        private List<LocalCategory> _existingCategories;

        public List<LocalCategory> ExistingCategories
        {
            get
            {
                return _existingCategories;
            }
            set
            {
                _existingCategories = value;
                NotifyOfPropertyChange(() => ExistingCategories);
            }
        }

        /// <summary>
        /// Chooses the Save path: false creates a category named NewCategoryName, and true uses
        /// SelectedExistingCategory.
        /// </summary>
        private bool _isExistingCategory;

        public bool IsExistingCategory
        {
            get
            {
                return _isExistingCategory;
            }
            set
            {
                _isExistingCategory = value;
                NotifyOfPropertyChange(() => IsExistingCategory);
            }
        }

        private LocalCategory _selectedExistingCategory;

        public LocalCategory SelectedExistingCategory
        {
            get
            {
                return _selectedExistingCategory;
            }
            set
            {
                _selectedExistingCategory = value;
                NotifyOfPropertyChange(()=>SelectedExistingCategory);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dropedEvent"></param>
        public CategorySelectorViewModel(DragEventArgs dropedEvent)
        {
            _droppedEvent = dropedEvent;
            NewCategoryName = GetCategoryNameAndPopulateFileArray(dropedEvent);
            // Not awaited, so the constructor returns before ExistingCategories is set, and it
            // stays null until the load finishes.
            LoadExistingCategory();
        }

        #endregion

        #region Initialization

        public void ExistingCategorySelectionChanged(object selectedItem)
        {
            // A null or non-category selection leaves the previous choice in place.
            LocalCategory category = selectedItem as LocalCategory;
            if (category != null)
            {
                SelectedExistingCategory = category;
            }
        }

        private async void LoadExistingCategory()
        {
            CategoryService categoryService = new CategoryService();
            List<LocalCategory> categoryList = await categoryService.GetAllCategoriesAsync();
            // ToList makes a new list, so the bound property gets its own instance.
            ExistingCategories = categoryList.ToList();
        }

        /// <summary>
        /// Returns the name of the folder holding the first dropped file. For C:\Trips\Rome\a.jpg
        /// the split gives C:, Trips, Rome and a.jpg, and index 4-2=2 picks Rome. Returns null when
        /// the drop carries no files.
        /// </summary>
        private string GetCategoryNameAndPopulateFileArray(DragEventArgs args)
        {
             if (args.Data.GetDataPresent(DataFormats.FileDrop, true))
             {
                string[] files = GetDroppedFiles(args);
                string fileName = files[0];
                string[] directory = fileName.Split('\\');
                return directory[directory.Length-2];
             }
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty array when the drop has no file list, which Save
        /// checks.
        /// </summary>
        private string[] GetDroppedFiles(DragEventArgs args)
        {
            if (args.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                return args.Data.GetData(DataFormats.FileDrop, true) as string[];
            }
            return null;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Uses the first photo as the thumbnail, which Save guarantees exists by requiring at
        /// least one dropped file. The category is created through CategoryService before any
        /// photos are saved into it.
        /// </summary>
        private LocalCategory CreateCategory(List<Photo> photosToAdd)
        {
            try
            {
                LocalCategory localCategory = new LocalCategory();
                localCategory.CategoryName = NewCategoryName;
                localCategory.ThumbNailFromPhoto = photosToAdd[0];
                CategoryService categoryService = new CategoryService();
                categoryService.CreateCategory(localCategory);
                return localCategory;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Nothing happens when the drop has no files. Photos are built before the category is
        /// chosen, so a new category can take its thumbnail from them.
        /// </summary>
        public void Save()
        {
            _filesDropped = GetDroppedFiles(_droppedEvent);
            if (_filesDropped != null && _filesDropped.Length > 0)
            {
         
                LocalCategory category;
                List<Photo> photosToAdd = PrepareImagesToSave(_filesDropped);
                
                if (!IsExistingCategory)
                {
                    category = CreateCategory(photosToAdd);
                }
                else
                {
                    // With IsExistingCategory set, SelectedExistingCategory is used, and nothing is
                    // saved until one is chosen.
                    category = SelectedExistingCategory;
                    if (category == null)
                    {
                        MessageBox.Show("Select an existing category to add the photos to.");
                        return;
                    }
                }

                // Reached only with a non-null category, either freshly created or picked from the
                // list.
                PhotoService photoService = new PhotoService();
                photoService.SavePhotos(photosToAdd, category);
                // The message type tells listeners whether to add a whole new category or just
                // append the new photos to one they may be showing.
                if (!IsExistingCategory)
                {
                    NewCategoryCreated message = new NewCategoryCreated(category);
                    EventAggregatorContainer.EventAggregator.Publish(message);
                }
                else
                {
                    PhototsAddedToExistingCategory message = new PhototsAddedToExistingCategory(category,photosToAdd);
                    EventAggregatorContainer.EventAggregator.Publish(message);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// prepares a list of ITraveller.Domain.Photo
        /// </summary>
        /// <param name="fileNames"> name of photos that has been dragged</param>
        /// <returns></returns>
        private List<Photo> PrepareImagesToSave(string[] fileNames)
        {
            try
            {
                List<Photo> photosToSave = new List<Photo>();
                char[] seperator = { '\\' };
                // Builds one Photo per path, in the dropped order. ImageName is the text after the
                // last backslash, so C:\Trips\Rome\a.jpg gives a.jpg, and a path with no backslash
                // keeps its whole text.
                foreach (string filePath in fileNames)
                {
                    Photo photo = new Photo();
                    string[] splittedFileNameArray = filePath.Split(seperator);
                    string imageName = splittedFileNameArray[splittedFileNameArray.Length - 1];
                    photo.ImageName = imageName;
                    photo.ImagePath = filePath;
                    photosToSave.Add(photo);
                }

                return photosToSave;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
