/*
 * Publishes a SearchPhotoRequest carrying the entered text when StartSearch is called; null or
 * empty text publishes nothing.
 */
using ITraveller.Windows.Messages;

namespace ITraveller.Windows.ViewModels
{
    public class SearchStringEntryViewModel
    {
        public string SearchString { get; set; }

        public void StartSearch()
        {
            if (!string.IsNullOrEmpty(SearchString))
            {
                EventAggregatorContainer.EventAggregator.Publish(
                        new SearchPhotoRequest(SearchString));
            }
        }
    }


}
