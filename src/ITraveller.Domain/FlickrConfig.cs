/*
 * Plain settings holder for Flickr API credentials, authentication state, the signed-in user and a
 * last-synced value, all held as strings.
 */
namespace ITraveller.Domain
{
    public class FlickrConfig
    {
        public string APIKey { get; set; }
        
        public string SharedSecret { get; set; }

        public string Frob { get; set; }

        public string AuthToken { get; set; }

        public string UserName { get; set; }

        public string UserID { get; set; }

        public string LastSynced { get; set; }

    }
}
