/*
 * Exception carrying a message plus settable ProviderName and QueueParent strings, which stay null
 * until assigned.
 */
using System;

namespace ITraveller.Utils.Exceptions
{
    public class PhotoQueueRemovalException : Exception
    {
        public PhotoQueueRemovalException(string message)
            : base(message)
        { }
        public string ProviderName { get; set; }
        public string QueueParent { get; set; }
    }
}
