using System;
using System.Linq;

namespace ITraveller.Domain
{
    /// <summary>
    /// Holds the login token and the sync position for comments, so a later sync can start after
    /// the last comment already fetched.
    /// </summary>
    public class FacebookConfig
    {
        /// <summary>
        /// Stays null until a token is set.
        /// </summary>
        private string _accessToken = null;

        /// <summary>
        /// AccessToken retreived from Login Dialog
        /// </summary>
        public string AccessToken
        {
            get { return _accessToken; }
            set { _accessToken = value; }
        }

        /// <summary>
        /// Date and Time when the comments were synced last time
        /// </summary>       
        public DateTime LastSynced { get; set;}

        /// <summary>
        /// Time of the last synced comment
        /// </summary>
        public Double LastCommentTime { get; set; }

        /// <summary>
        /// Is  user grant offline access to continously retreive the comments
        /// </summary>
        public bool IsOfflineAccessGranted { get; set; }       

    }
}
