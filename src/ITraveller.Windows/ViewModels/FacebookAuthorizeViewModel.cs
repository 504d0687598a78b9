/*
 * Drives the Facebook sign-in dialog. Once the view loads it holds the view's NavigationUrlUI
 * browser; StartAuthorization navigates that browser to the authentication URI from
 * FacebookService, and each BrowserNavigated call sets IsAuthorizationComplete from whether
 * FacebookService treats the new URI as finished. If StartAuthorization runs before OnViewLoaded,
 * it drives the browser made in the constructor instead.
 */
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Windows.Messages;
using ITraveller.Windows.Views;
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ITraveller.Windows.ViewModels
{
    public class FacebookAuthorizeViewModel : Screen
    {
        private WebBrowser _webBrowserControl;
        private Uri _navigationUri;
        private bool _isAuthorizationComplete;

        public FacebookAuthorizeViewModel()
        {
            // This browser is replaced by the view's own control in OnViewLoaded when the view is
            // a FacebookAuthorizeView.
            WebBroswerControl = new WebBrowser();            
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            FacebookAuthorizeView facebookAuthorizeView = view as FacebookAuthorizeView;
            if (facebookAuthorizeView != null)
            {
                _webBrowserControl = facebookAuthorizeView.NavigationUrlUI;
            }
        }

        /// <summary>
        /// Typed as object, but the setter casts, so a value that is not a WebBrowser throws
        /// InvalidCastException.
        /// </summary>
        public object WebBroswerControl 
        {
            get { return _webBrowserControl; } 
            set 
            {
                _webBrowserControl = (WebBrowser)value;
                NotifyOfPropertyChange(() => WebBroswerControl);
            } 
        }

        public Uri NavigationUrl 
        {
            get { return _navigationUri; }
            set
            {
                _navigationUri = value;
                NotifyOfPropertyChange(() => NavigationUrl);
            }
        }

        public bool IsAuthorizationComplete
        {
            get { return _isAuthorizationComplete; }
            set
            {
                _isAuthorizationComplete = value;
                NotifyOfPropertyChange(() => IsAuthorizationComplete);
            }
        }

        public void StartAuthorization()
        {
            FacebookService facebookService = new FacebookService();
            NavigationUrl = facebookService.GetAuthenticationUri();
            _webBrowserControl.Navigate(NavigationUrl);
        }

        public void BrowserNavigated(NavigationEventArgs e)
        {
            // A null argument returns early and leaves IsAuthorizationComplete unchanged.
            if (e == null)
            {
                return;
            }            
            
            FacebookService facebookService = new FacebookService();
            IsAuthorizationComplete = facebookService.IsAuthenticationCompleted(e.Uri);            
        }
    }
}
