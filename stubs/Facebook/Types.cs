// Stand-in for the Facebook C# SDK, written for ITraveller's FacebookCommunicator: the result and
// parameter types it uses.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public enum HttpMethod
    {
        Post
    }

    public class JsonArray : List<object>
    {
    }

    public class JsonObject : Dictionary<string, object>
    {
    }

    public class FacebookApiException : Exception
    {
        public FacebookApiException(string message) : base(message)
        {
        }
    }

    public class FacebookMediaObject
    {
        private byte[] _value;

        public string FileName { get; set; }
        public string ContentType { get; set; }

        public FacebookMediaObject SetValue(byte[] value)
        {
            _value = value;
            return this;
        }

        public byte[] GetValue()
        {
            return _value;
        }
    }
}
