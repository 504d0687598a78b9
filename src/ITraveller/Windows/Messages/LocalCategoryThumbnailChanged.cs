/*
 * Wraps one LocalCategory reference. The constructor sets it once, and GetCategory reads it back
 * with no null check.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class LocalCategoryThumbnailChanged
    {
        private LocalCategory _localCategory;

        public LocalCategoryThumbnailChanged(LocalCategory category)
        {
            _localCategory = category;
        }

        public LocalCategory GetCategory()
        {
            return _localCategory;
        }
    }
}
