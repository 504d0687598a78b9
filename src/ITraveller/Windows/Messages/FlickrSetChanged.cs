/*
 * Stores the FlickrSet passed to the constructor and returns that same reference from
 * GetFlickrSet. The field is private and is set only in the constructor.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class FlickrSetChanged
    {
        private FlickrSet _flickrSet;

        public FlickrSetChanged(FlickrSet flickrSet)
        {
            _flickrSet = flickrSet;
        }

        public FlickrSet GetFlickrSet()
        {
            return _flickrSet;
        }
		
		public override bool Equals(object obj)
        {
            if (obj == null) return false;
            FlickrSet flickrSet = obj as FlickrSet;
            if (flickrSet == null) return false;
            if (flickrSet.FlickrSetId == _flickrSet.FlickrSetId) return true;
            else return false;
        }
    }
}
