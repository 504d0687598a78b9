/*
 * Pairs a LocalCategory with the list of Photo objects passed alongside it. GetCategory and
 * GetNewPhotos return the same references given to the constructor, and neither is checked for
 * null.
 */
using System.Collections.Generic;
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class PhototsAddedToExistingCategory
    {
        private LocalCategory _category;
        private List<Photo> _photos;

        public PhototsAddedToExistingCategory(LocalCategory category,List<Photo> photosAdded)
        {
            _photos = photosAdded;
            _category = category;
        }

        public LocalCategory GetCategory()
        {
            return _category;
        }

        public List<Photo> GetNewPhotos()
        {
            return _photos;
        }
    }
}
