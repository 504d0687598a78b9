/*
 * Backs a form for a new Flickr set: Save copies the entered title and description into a
 * FlickrSet, hands it to FlickrService, then broadcasts it on the shared event aggregator.
 */
using System;
using Caliburn.Micro;
using ITraveller.ApplicationLogic;
using ITraveller.Domain;
using ITraveller.Windows.Messages;

namespace ITraveller.Windows.ViewModels
{
    public class FlickrSetAddViewModel : Screen
    {
        #region Properties
        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // Only Title raises change notification; setting Description from code does not
                // refresh the view.
                NotifyOfPropertyChange(()=>Title);
            }
        }

        public string Description { get; set; }
        #endregion

        #region Methods
        public void Save()
        {
            FlickrSet newSet = new FlickrSet();
            newSet.FlickrSetTitle = this.Title;
            newSet.Description = this.Description;
            // The set is flagged pending and given a random GUID string as its id before the
            // service sees it.
            newSet.IsPendingToCreate = true;
            newSet.FlickrSetId = Guid.NewGuid().ToString();
            FlickrService service = new FlickrService();
            service.CreateFlickrSet(newSet);
            // Subscribers are notified after CreateFlickrSet returns.
            EventAggregatorContainer.EventAggregator.Publish(new NewFlickrSetAdded(newSet));
        }
        #endregion
    }
}
