/*
 * Stores the FacebookAlbum passed to the constructor and returns that same reference from
 * GetSelectedAlbum, with no null check.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class FacebookAlbumChanged
    {
        private FacebookAlbum _facebookAlbum;

        public FacebookAlbumChanged(FacebookAlbum facebookAlbum)
        {
            _facebookAlbum = facebookAlbum;
        }

        public FacebookAlbum GetSelectedAlbum()
        {
            return _facebookAlbum;
        }
    }
}
