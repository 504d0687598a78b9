/*
 * Stores a LocalCategory from the constructor and returns it unchanged from GetCategory; nothing
 * else assigns the field.
 */
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class NewCategoryCreated
    {
        private LocalCategory _category;

        public NewCategoryCreated(LocalCategory  category)
        {
            _category = category;
        }

        public LocalCategory GetCategory()
        {
            return _category;
        }
    }
}
