/*
 * Shows the user's Facebook albums in a right-hand pane, exported as IRightPainView. When the view
 * loads, and again on each FacebookAuthenticationCompleted message, it fetches albums from
 * FacebookService, disposes and removes the old ones, then loads each album's thumbnail and adds
 * it while the loading indicator replaces the list. Selecting an album publishes
 * FacebookAlbumChanged on the shared event aggregator. Synchronize asks FacebookService to sync
 * and opens the authorization dialog when that returns 0 or throws.
 */
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Utils;
using ITraveller.Utils.Logging;
using ITraveller.Windows.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;

namespace ITraveller.Windows.ViewModels
{
    [Export(typeof(IRightPainView))]
    public class FacebookAlbumViewModel : Screen, IRightPainView, IHandle<FacebookAuthenticationCompleted>
    {
        #region Member Variables

        ILogger _logger = Logger.DefaultLogger;
        private Visibility _isListVisible;
        private Visibility _isLoadingVisible;
        
        #endregion Member Variables

        #region Constructor
        public FacebookAlbumViewModel()
        {
            FacebookAlbums = new ObservableCollection<FacebookAlbum>();
            // Subscribing here is what routes FacebookAuthenticationCompleted messages to Handle.
            EventAggregatorContainer.EventAggregator.Subscribe(this);
        }
        #endregion Constructor

        #region Data Bound Properties

        public ObservableCollection<FacebookAlbum> FacebookAlbums { get; set; }

        public Visibility IsListVisible 
        {
            get { return _isListVisible; }
            set
            {
                _isListVisible = value;
                NotifyOfPropertyChange(() => IsListVisible);
            }
        }

        public Visibility IsLoadingVisible 
        {
            get { return _isLoadingVisible; }
            set
            {
                _isLoadingVisible = value;
                NotifyOfPropertyChange(() => IsLoadingVisible);
            }
        }

        /// <summary>
        /// Keeps the two visibilities opposite: busy shows the loading indicator and hides the
        /// list, not busy does the reverse.
        /// </summary>
        private void ShowHideBusyStatus(bool isBusy)
        {
            if(isBusy)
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

        #endregion Data Bound Properties

        #region Overridden Methods
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            LoadFacebookAlbums();
        }
        #endregion Overridden Methods

        #region Public Methods
        /// <summary>
        /// This is async void, so callers cannot await it and exceptions must be handled here. The
        /// collection is cleared once the fetch returns, so overlapping reloads never duplicate
        /// albums.
        /// </summary>
        public async void LoadFacebookAlbums()
        {
            try
            {
                ShowHideBusyStatus(true);
                FacebookService facebookService = new FacebookService();
                List<FacebookAlbum> facebookAlbumList = await facebookService.GetAllFacebookAlbums();
                // Clearing comes after the await, so the old albums stay in the collection until
                // the new list has arrived.
                ClearThumbnailCollection();

                // Each album is pushed in list order, and the completion callback runs after the
                // last one; for an empty list it runs at once, hiding the indicator over an empty
                // list.
                IObservable<FacebookAlbum> asyncFacebookAlbumList = facebookAlbumList.ToObservable();
                asyncFacebookAlbumList.Subscribe(fa =>
                {
                    // Invoke runs AddAlbumToCollection synchronously on the dispatcher of the
                    // thread that runs this callback.
                    Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, new Action<FacebookAlbum>(AddAlbumToCollection), fa);
                },
                () =>
                {
                    ShowHideBusyStatus(false);
                });
            }
            catch(Exception ex)
            {
                _logger.LogInfo("Error while loading facebook albums");
                _logger.LogError(ex);
                ShowHideBusyStatus(false);
                MessageDialog.Show("An error while loading Facebook Albums");
            }            
        }
        #endregion Public Methods

        #region Private Methods

        private void ClearThumbnailCollection()
        {
            // Walks from the end, so removals never shift the items still to visit; with 3 albums
            // it visits indexes 2, 1, 0, disposing each after removing it.
            for(int index = FacebookAlbums.Count - 1; index >= 0; index--)
            {
                FacebookAlbum fbAlbum = FacebookAlbums[index];
                FacebookAlbums.Remove(fbAlbum);
                fbAlbum.Dispose();
            }
        }

        private void AddAlbumToCollection(FacebookAlbum album)
        {
            // The album returned by LoadThumnbnailImage is the one added, not necessarily the
            // instance passed in.
            album = album.LoadThumnbnailImage();
            FacebookAlbums.Add(album);
            
        }

        /// <summary>
        /// Null or non-album arguments are ignored; otherwise other subscribers learn of the
        /// selection through the event aggregator.
        /// </summary>
        public void FacebookAlbumSelectionChanged(object facebookAlbum)
        {
            FacebookAlbum selectedAlbum = facebookAlbum as FacebookAlbum;
            if (selectedAlbum != null)
            {
                FacebookAlbumChanged fbAlbumChange = new FacebookAlbumChanged(selectedAlbum);
                EventAggregatorContainer.EventAggregator.Publish(fbAlbumChange);
            }
        }

        public async void Synchronize()
        {
            // Sets the loading visibility directly rather than through ShowHideBusyStatus, so the
            // list's visibility is left as it is.
            IsLoadingVisible = Visibility.Visible;
            try
            {
                FacebookService fs = new FacebookService();
                int ret = await fs.Synchronize(null);
                LoadFacebookAlbums();
                // A return of 0 opens the authorization dialog; any other value skips it.
                if (ret == 0)
                {
                    ShowAuthorizeDialog();
                }
            }
            catch(Exception)
            {
                // Any exception from the sync or from starting the reload also opens the
                // authorization dialog.
                ShowAuthorizeDialog();
            }
            // LoadFacebookAlbums cannot be awaited, so this runs once that call reaches its first
            // await, not once the albums are in.
            IsLoadingVisible = Visibility.Collapsed;
        }

        private void ShowAuthorizeDialog()
        {
            FacebookAuthorizeViewModel viewModel = new FacebookAuthorizeViewModel();
            viewModel.DisplayName = "Facebook Authorization";
            WindowManager windowManager = new WindowManager();
            // ShowDialog is modal, so the calling method waits here until the dialog closes.
            windowManager.ShowDialog(viewModel);
        }
        #endregion Private Methods

        #region IHandle Methods

        public void Handle(FacebookAuthenticationCompleted message)
        {
            LoadFacebookAlbums();
        }
        #endregion IHandle Methods
              
    }
}
