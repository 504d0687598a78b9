/*
 * A Flickr sets pane, exported to MEF as an IRightPainView, loads the user's Flickr sets into an
 * observable list when its view loads. It also lets the user sync with Flickr, signing in first if
 * needed. Visibility flags switch between a loading indicator and the list while work runs. The
 * pane listens on the shared event aggregator for finished sign-ins and newly added sets. When the
 * user picks a set, it publishes FlickrSetChanged for other panes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using Caliburn.Micro;
using ITraveller.Utils;
using System.Collections.ObjectModel;
using ITraveller.Domain;
using ITraveller.Utils.Logging;
using ITraveller.ApplicationLogic;
using ITraveller.Windows.Messages;
using System.Windows.Threading;
using System.Windows;

namespace ITraveller.Windows.ViewModels
{
    [Export(typeof(IRightPainView))]
    public class FlickrSetViewModel : Screen, IRightPainView,
                                      IHandle<FlickrAuthenticationCompleted>,
                                      IHandle<NewFlickrSetAdded>
    {
        private ILogger _logger;

        /// <summary>
        /// Subscribing here means both Handle methods get messages for the whole life of the
        /// instance, even before the view is loaded.
        /// </summary>
        public FlickrSetViewModel()
        {
            _logger = ITraveller.Utils.Logging.Logger.DefaultLogger;
            FlickrSets = new ObservableCollection<FlickrSet>();
            EventAggregatorContainer.EventAggregator.Subscribe(this);
            IsSynchronizeEnabled = true;
            IsFlickrSetCreatorVisible = Visibility.Collapsed;
            
        }

        private bool _isSynchronizeEnabled;
        public bool IsSynchronizeEnabled
        {
            get
            {
                return _isSynchronizeEnabled;
            }
            set
            {
                _isSynchronizeEnabled = value;
                NotifyOfPropertyChange(() => IsSynchronizeEnabled);                  
            }
        }

        public Visibility _isFlickrSetCreatorVisible;
        public Visibility IsFlickrSetCreatorVisible
        {
            get
            {
                return _isFlickrSetCreatorVisible;
            }
            set
            {
                _isFlickrSetCreatorVisible = value;
                NotifyOfPropertyChange(() => IsFlickrSetCreatorVisible);
            }
        }

        private object _newFlickrSetEntry;
        public object NewFlickrSetEntry
        {
            get
            {
                return _newFlickrSetEntry;
            }
            set
            {
                _newFlickrSetEntry = value;
                NotifyOfPropertyChange(() => NewFlickrSetEntry);
            }
        }

        private Visibility _isListVisible;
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

        private Visibility _isLoadingVisible;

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
        /// Keeps the loading indicator and the list mutually exclusive: busy shows only the
        /// indicator, not busy shows only the list.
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

        public ObservableCollection<FlickrSet> FlickrSets { get; private set; }

        /// <summary>
        /// Each time the view loads, existing sets are cleared and disposed before a fresh load
        /// starts, so a reloaded view never shows duplicates.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            ClearThumbnailCollection();
            LoadFlickrSets();
        }

        /// <summary>
        /// Shows the busy state, fetches every set from FlickrService, then adds them one by one;
        /// the busy state is cleared only when the sequence completes or the fetch throws.
        /// </summary>
        private async void  LoadFlickrSets()
        {
            try
            {
                ClearThumbnailCollection();
                ShowHideBusyStatus(true);
                var flickrService = new FlickrService();

                List<FlickrSet> sets = await flickrService.GetAllFlickrSets();

                // Each set goes through Dispatcher.CurrentDispatcher.Invoke into AddToCollection,
                // which loads its thumbnail before adding it. The completion callback runs after
                // the last set, so an empty list just hides the indicator.
                sets.ToObservable().Subscribe(f => Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal,
                    new Action<FlickrSet>(AddToCollection), f),
                        () => ShowHideBusyStatus(false)
                    );
            }
            catch (Exception ex)
            {
                // On failure the indicator is hidden and the list shown again, whatever sets were
                // already cleared stay gone, and the user sees a dialog.
                _logger.LogInfo("Error while loading Flickr sets");
                _logger.LogError(ex);
                ShowHideBusyStatus(false);
                MessageDialog.Show("An Error while loading Flickr Sets");
            }
        }

        /// <summary>
        /// Walks backwards so removing an item never shifts the index of one not yet visited; each
        /// set is disposed right after removal. An empty collection skips the loop.
        /// </summary>
        private void ClearThumbnailCollection()
        {
            for (int i = FlickrSets.Count - 1; i >= 0; i--)
            {
                FlickrSet set = FlickrSets[i];
                FlickrSets.Remove(set);
                set.Dispose();
            }
        }

        /// <summary>
        /// The list holds the object returned by LoadFlickrThumbnail, not necessarily the instance
        /// passed in.
        /// </summary>
        public void AddToCollection(FlickrSet set)
        {
            set = set.LoadFlickrThumbnail();
            FlickrSets.Add(set);
        }

        /// <summary>
        /// Disables the sync button and shows the loading indicator for the length of the
        /// operation. A user who is not signed in gets the authorization dialog instead of a sync.
        /// </summary>
        public async void Synchronize()
        {
            try
            {


                IFlickrService flickrService = new FlickrService();
                IsSynchronizeEnabled = false;
                IsLoadingVisible = Visibility.Visible;
                // ShowDialog is modal, so this branch waits until the authorization window closes.
                // A later FlickrAuthenticationCompleted message calls Synchronize again.
                if (flickrService.IsAuthenticatedWithFlickr() == false)
                {
                    FlickrAuthorizeViewModel authorizeViewModel = new FlickrAuthorizeViewModel(flickrService);
                    authorizeViewModel.DisplayName = "Flickr Authorization";
                    var manager = new Caliburn.Micro.WindowManager();
                    manager.ShowDialog(authorizeViewModel);
                }
                else
                {
                    await flickrService.SyncWithFlickr();
                    // Reloads the list after a successful sync so it reflects the synced sets.
                    LoadFlickrSets();
                }
                IsLoadingVisible = Visibility.Collapsed;
                IsSynchronizeEnabled = true;                
            }
            catch (Exception ex)
            {
                // On failure the loading indicator is hidden, the button re-enabled and the user
                // told.
                IsLoadingVisible = Visibility.Collapsed;
                IsSynchronizeEnabled = true;
                _logger.LogInfo("Error while Syncing to flickr, from UI");
                _logger.LogError(ex);
                MessageDialog.Show("An error while syncing with Flickr");
            }
        }

        /// <summary>
        /// The argument comes from the view as an object; anything that is not a FlickrSet,
        /// including null, is ignored.
        /// </summary>
        public void FlickrSetSelectionChanged(object flickrSet)
        {
            FlickrSet set = flickrSet as FlickrSet;
            if (set != null)
            {
                FlickrSetChanged setChanged = new FlickrSetChanged(set);
                EventAggregatorContainer.EventAggregator.Publish(setChanged);
            }

        }



        public void Handle(FlickrAuthenticationCompleted message)
        {
            Synchronize();
        }


        /// <summary>
        /// Opens the add dialog modelessly; the new set comes back through the NewFlickrSetAdded
        /// handler, not a return value.
        /// </summary>
        public void AddFlickrSet()
        {            
            WindowManager windowManager = new WindowManager();
            var flickSetAddViewModel = new FlickrSetAddViewModel() { DisplayName = "Add New Flickr Set" };

            windowManager.Show(flickSetAddViewModel);
        }


        /// <summary>
        /// Adds the set as given, without the thumbnail loading that AddToCollection does.
        /// </summary>
        public void Handle(NewFlickrSetAdded message)
        {
            FlickrSets.Add(message.GetNewFlickrSet());
        }
    }
}
