/*
 * Holds the LocalCategory passed to the constructor and returns that same reference from
 * GetCurrentCategory; a null argument is stored as given.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class LocalCategoryChanged
    {
        private LocalCategory _category;

        public LocalCategoryChanged(LocalCategory category)
        {
            _category = category;
        }

        public LocalCategory GetCurrentCategory()
        {
            return _category;
        }
    }
}
