// Stand-in for FlickrNet, written for ITraveller's FlickrCommunicator: the result types of the
// calls it makes.
using System;
using System.Collections.Generic;

namespace FlickrNet
{
    /// <summary>
    /// Only Write exists in this stub; FlickrNet's AuthLevel also has None, Read and Delete.
    /// </summary>
    public enum AuthLevel
    {
        Write
    }

    public enum ActivityEventType
    {
        Comment,
        Favorite
    }

    public class FlickrException : Exception
    {
        public FlickrException(string message) : base(message)
        {
        }
    }

    public class User
    {
        public string UserName { get; set; }
        public string UserId { get; set; }
    }

    public class Auth
    {
        public string Token { get; set; }
        public User User { get; set; }
    }

    public class Photoset
    {
        public string PhotosetId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PhotosetThumbnailUrl { get; set; }
    }

    public class PhotosetCollection : List<Photoset>
    {
    }

    public class ActivityEvent
    {
        public string CommentId { get; set; }
        public DateTime DateAdded { get; set; }
        public ActivityEventType EventType { get; set; }
        public string Value { get; set; }
        public string UserName { get; set; }
    }

    public class ActivityItem
    {
        public string Id { get; set; }
        public List<ActivityEvent> Events { get; } = new List<ActivityEvent>();
    }

    public class ActivityItemCollection : List<ActivityItem>
    {
    }
}
