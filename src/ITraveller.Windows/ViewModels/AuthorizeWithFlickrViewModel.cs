/*
 * Drives the two-step Flickr authorization dialog by holding one FlickrService across both steps
 * and switching which of the two step buttons is enabled. StartAuthorization must run first: it
 * creates the service and begins authentication, and FinishAuthorization then completes it on that
 * same instance.
 */
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Utils.Logging;

namespace ITraveller.Windows.ViewModels
{
    /// <summary>
    /// corresponding viewmodel for the Flickr auth dialog
    /// </summary>
    public class AuthorizeWithFlickrViewModel : PropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// Created by StartAuthorization and null until then, which FinishAuthorization checks.
        /// </summary>
        private FlickrService _flickrService;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog opens with only the start step available.
        /// </summary>
        public AuthorizeWithFlickrViewModel()
        {
            IsStartAuthorizationEnabled = true;
            IsFinishAuthorizationEnabled = false;
        }

        #endregion

        #region Notify Properties

        private bool _isStartAuthorizationEnabled;

        public bool IsStartAuthorizationEnabled
        {
            get
            {
                return _isStartAuthorizationEnabled;
            }
            private set
            {
                _isStartAuthorizationEnabled = value;
                NotifyOfPropertyChange(() => IsStartAuthorizationEnabled);
            }
        }

        private bool _isFinishAuthorizationEnabled;

        public bool IsFinishAuthorizationEnabled
        {
            get
            {
                return _isFinishAuthorizationEnabled;
            }
            private set
            {
                _isFinishAuthorizationEnabled = value;
                NotifyOfPropertyChange(() => IsFinishAuthorizationEnabled);
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Each call replaces any earlier service, then hands the user over to the finish step.
        /// </summary>
        public void StartAuthorization()
        {
            _flickrService = new FlickrService();
            _flickrService.StartAuthentication();
            IsStartAuthorizationEnabled = false;
            IsFinishAuthorizationEnabled = true;
        }

        public void FinishAuthorization()
        {
            if (_flickrService != null)
            {
                 _flickrService.FinishAuthentication();
            }

            // Start stays disabled too, so after finishing both buttons are off for the rest of
            // the dialog's life.
            IsFinishAuthorizationEnabled = false;
        }

        #endregion
    }
}
