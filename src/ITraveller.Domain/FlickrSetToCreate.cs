/*
 * Pairs a Flickr set awaiting creation with the photo chosen as its primary.
 */
namespace ITraveller.Domain
{
    public class FlickrSetToCreate
    {
        public FlickrSetToCreate()
        {
        }

        public FlickrSet SetToCreate { get; set; }
        public FlickrPhoto SetPrimaryPhoto { get; set; }
    }
}
