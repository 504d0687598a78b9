/*
 * Holds one Photo given at construction and returns it from GetPreviewPhoto.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class PhotoCommentsRequested
    {
        private Photo _photo;

        public PhotoCommentsRequested(Photo photo)
        {
            _photo = photo;
        }

        public Photo GetPreviewPhoto()
        {
            return _photo;
        }
    }
}
