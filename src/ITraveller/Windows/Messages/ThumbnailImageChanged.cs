/*
 * Carries a Photo, returned by GetCurrentPhoto, plus a settable IsActivate flag that the
 * constructor initializes to false.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class ThumbnailImageChanged
    {
        private Photo _photo;
        public ThumbnailImageChanged(Photo  photo)
        {
            this.IsActivate = false;
            _photo = photo;
        }

        public Photo  GetCurrentPhoto()
        {
            return _photo;
        }

        public bool IsActivate { get; set; }
    }
}
