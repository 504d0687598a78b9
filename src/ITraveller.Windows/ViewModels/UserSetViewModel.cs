/*
 * Lists the user's local categories in a side pane. When the view loads, all categories are
 * fetched from CategoryService and added one by one with thumbnails. Meanwhile IsLoadingVisible
 * and IsListVisible swap between a busy indicator and the list. Selecting a category publishes
 * LocalCategoryChanged, the Delete key removes the selected category after confirmation, and
 * dropping photos opens a CategorySelectorViewModel dialog. Messages from the shared event
 * aggregator add newly created categories and refresh a category whose thumbnail changed, keeping
 * it at its position in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Utils;
using ITraveller.Utils.Logging;
using ITraveller.Windows.Messages;
using Caliburn.Micro;


namespace ITraveller.Windows.ViewModels
{
    public class UserSetViewModel : Screen, ILeftPainView, IHandle<NewCategoryCreated>, IHandle<LocalCategoryThumbnailChanged>
    {
        #region Variable

        private ILogger _logger;
        private Visibility _isListVisible;
        private Visibility _isLoadingVisible;
        /// <summary>
        /// The last category selected in the list, which the Delete key acts on; it is null when
        /// the selection is not a LocalCategory.
        /// </summary>
        private LocalCategory _currentCategory;
        #endregion

        #region Constructor
        public UserSetViewModel()
        {
            _logger = Logger.DefaultLogger;
            MyPhotoSets = new ObservableCollection<LocalCategory>();

            EventAggregatorContainer.EventAggregator.Subscribe(this);
        }
        #endregion

        #region Public Properties
        public Visibility IsListVisible
        {
            get
            {
                return _isListVisible;
            }
            set
            {
                _isListVisible = value;
                NotifyOfPropertyChange(() => IsListVisible);
            }
        }
        public Visibility IsLoadingVisible
        {
            get
            {
                return _isLoadingVisible;
            }
            set
            {
                _isLoadingVisible = value;
                NotifyOfPropertyChange(() => IsLoadingVisible);
            }
        }

        /// <summary>
        /// Keeps the two visibilities opposite: busy shows only the indicator, idle shows only the
        /// list.
        /// </summary>
        private void ShowHideBusyStatus(bool isBusy)
        {
            if (isBusy)
            {
                IsLoadingVisible = Visibility.Visible;
                IsListVisible = Visibility.Collapsed;
            }
            else
            {
                IsLoadingVisible = Visibility.Collapsed;
                IsListVisible = Visibility.Visible;
            }
        }
        #endregion
        
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Categories are fetched once the view has loaded, not in the constructor.
            LoadExistingCategory();
        }

        private async void LoadExistingCategory()
        {
            // The try covers the awaited fetch. If GetAllCategoriesAsync fails, the error is
            // logged, the list is shown again and the user gets a message.
            try
            {
                ShowHideBusyStatus(true);
                var categoryService = new CategoryService();
                List<LocalCategory> set = await categoryService.GetAllCategoriesAsync();
                var userCategories = set.ToObservable();
                // Each category is added through Dispatcher.Invoke at Normal priority. The
                // completion callback ends the busy state after the last category, or at once if
                // there are none.
                userCategories.Subscribe(c => Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, new Action<LocalCategory>(AddUserSetToCollection), c),
                                        () => ShowHideBusyStatus(false));
            }
            catch (Exception ex)
            {
                _logger.LogInfo("Error while loading User sets");
                _logger.LogError(ex);
                ShowHideBusyStatus(false);
                MessageDialog.Show("An error occured while loading Local Set");
            }
        }

        private void AddUserSetToCollection(LocalCategory category)
        {
            category = category.GetCategoryWithThumbnail();
            MyPhotoSets.Add(category);
        }

        #region Public Methods

        #region Properties

        public ObservableCollection<LocalCategory> MyPhotoSets
        {
            get;
            private set;
        }
        #endregion

        public void NewPhotosDropped(DragEventArgs e)
        {
            var manager = new WindowManager();
            // The dialog opens modally and receives the whole drag event.
            manager.ShowDialog(new CategorySelectorViewModel(e));
        }

        public void CategorySelectionChanged(object selectedItem)
        {
            // A null or non-LocalCategory selection clears the current category and publishes
            // nothing.
            _currentCategory = selectedItem as LocalCategory;
            if (_currentCategory != null)
            {
                EventAggregatorContainer.EventAggregator.Publish(new LocalCategoryChanged(_currentCategory));
            }
        }

        public void KeyUpHappened(KeyEventArgs e)
        {
            // Only the Delete key with a selected category triggers the prompt. On Yes the
            // category is removed through CategoryService and then from the list.
            if (e.Key == Key.Delete && _currentCategory != null)
            {
                var service = new CategoryService();
                if (MessageBox.Show(string.Format("Do you really want to remove Category '{0}'?", _currentCategory.CategoryName), "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    service.RemoveCategory(_currentCategory);
                    MyPhotoSets.Remove(_currentCategory);
                }
            }
        }

        public void EditCateogry()
        {

        }

        #endregion

        #region IHandle Members

        public void Handle(NewCategoryCreated message)
        {
            var category = message.GetCategory();
            category.GetCategoryWithThumbnail();
            // The category carried by the message is appended to the end of the list.
            MyPhotoSets.Add(message.GetCategory());
        }

        public void Handle(LocalCategoryThumbnailChanged message)
        {
            // Finds the entry with the same ID and records its index. The refreshed object is then
            // removed and reinserted at that index, so an entry at index 2 goes back at index 2.
            var original = MyPhotoSets.FirstOrDefault(c => c.ID == message.GetCategory().ID);
            //Find the Index for the original Category in collection
            int indexInCollection = MyPhotoSets.IndexOf(original);
            original = original.GetCategoryWithThumbnail();
            MyPhotoSets.Remove(original);
            MyPhotoSets.Insert(indexInCollection, original);
        }

        #endregion
    }
}
