/*
 * Stores the FlickrSet passed in and returns it from GetNewFlickrSet; nothing validates or changes
 * it.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public  class NewFlickrSetAdded
    {
        private FlickrSet _flickrSet;

        public NewFlickrSetAdded(FlickrSet newFlickrSet)
        {
            _flickrSet = newFlickrSet;
        }

        public FlickrSet GetNewFlickrSet()
        {
            return _flickrSet;
        }
    }
}
