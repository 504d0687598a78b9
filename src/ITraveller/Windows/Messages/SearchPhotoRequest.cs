/*
 * Holds the search string given at construction and returns it unchanged from GetSearchString. A
 * null value is kept as is.
 */
namespace ITraveller.Windows.Messages
{
    public class SearchPhotoRequest
    {
        private string _searchString;

        public SearchPhotoRequest(string searchString)
        {
            _searchString = searchString;
        }

        public string GetSearchString()
        {
            return _searchString;
        }
    }
}
