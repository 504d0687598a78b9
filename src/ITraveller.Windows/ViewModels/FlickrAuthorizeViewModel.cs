/*
 * Drives a two-step Flickr sign-in through the injected IFlickrService. StartAuthorization begins
 * it and EndAuthorization finishes it, then announces completion on the shared event aggregator.
 */
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Windows.Messages;

namespace ITraveller.Windows.ViewModels
{
    public class FlickrAuthorizeViewModel:Screen
    {
        private IFlickrService _flickrService;
        public FlickrAuthorizeViewModel(IFlickrService flickrService)
        {
            _flickrService = flickrService;
        }

        public void StartAuthorization()
        {
            _flickrService.StartAuthentication();
        }

        public void EndAuthorization()
        {
            _flickrService.FinishAuthentication();
            // Published only when FinishAuthentication returns; a failed sign-in throws before
            // this.
            EventAggregatorContainer.EventAggregator.Publish(new FlickrAuthenticationCompleted());
        }
    }
}
