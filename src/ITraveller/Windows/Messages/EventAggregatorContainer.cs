/*
 * Holds one static Caliburn.Micro EventAggregator, created at type initialization and returned to
 * every caller.
 */
using Caliburn.Micro;

namespace ITraveller.Windows.Messages
{
    public class EventAggregatorContainer 
    {
        private static EventAggregator _eventAggregator = new EventAggregator();

        public static EventAggregator EventAggregator
        {
            get { return _eventAggregator; }
        }
    }
}
