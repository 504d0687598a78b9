/*
 * Wraps the FlickrNet client to authorize the user, list and create photo sets, upload photos, and
 * turn recent activity on the user's photos into comment entries. Authorization takes two steps.
 * AuthenticateURL stores a frob on the config and opens the browser, and AuthenticateComplete then
 * trades that frob for a token and user details written back into the same config. The other calls
 * share one lazily built client in _flickr, so they need a config whose token is already set.
 * Results are returned by filling in and returning the domain objects passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlickrNet;
using ITraveller.Domain;
using System.Diagnostics;
using ITraveller.Utils.Logging;
using System.Configuration;
using ActivityEvent = FlickrNet.ActivityEvent;

namespace ITraveller.InternetCommunicator
{
    public class FlickrCommunicator
    {
        /// <summary>
        /// Taken from the shared default logger at construction. It is used only to record
        /// thumbnail failures while listing sets.
        /// </summary>
        ILogger _logger;
        
        private Flickr _flickr;

        public FlickrCommunicator()
        {
            _logger = ITraveller.Utils.Logging.Logger.DefaultLogger;
        }

        /// <summary>
        /// Builds the client on the first call only. The key, secret and token of that first config
        /// stay in use for this instance's lifetime, and configs passed afterwards are not read
        /// here.
        /// </summary>
        private Flickr GetFlickrObject(FlickrConfig flickrConfig)
        {
            if (_flickr == null)
            {
                _flickr = new Flickr(flickrConfig.APIKey, flickrConfig.SharedSecret, flickrConfig.AuthToken);
            }
            return _flickr;
        }

        public bool IsFlickrAuthenticated(FlickrConfig flickrConfig)
        {
            // Both values must be non-empty, so a config with a token but no frob counts as not
            // authenticated.
            if (String.IsNullOrEmpty(flickrConfig.AuthToken) || String.IsNullOrEmpty(flickrConfig.Frob))
            {
                return false;
            }
            return true;
        }

        public FlickrConfig AuthenticateURL(FlickrConfig flickrConfig)
        {
            // A fresh client without a token is used because no token exists yet at this step. It
            // is not stored in _flickr.
            Flickr flickrTemp = new Flickr(flickrConfig.APIKey, flickrConfig.SharedSecret);

            //Remember the frob value this time.
            flickrConfig.Frob = flickrTemp.AuthGetFrob();
            //Now get the URL to ask the user to authenticate.
            string authenticationURL = flickrTemp.AuthCalcUrl(flickrConfig.Frob, AuthLevel.Write);

            //Launch a browser window so the user can authenticate.
            Process.Start(new ProcessStartInfo(authenticationURL) { UseShellExecute = true });

            return flickrConfig;

        }

        /// <summary>
        /// Must run after AuthenticateURL and after the user approves in the browser, because it
        /// redeems the frob that call stored on the config.
        /// </summary>
        public FlickrConfig AuthenticateComplete(FlickrConfig flickrConfig)
        {
            Flickr flickrTemp = new Flickr(flickrConfig.APIKey, flickrConfig.SharedSecret);

            try
            {
                Auth auth = flickrTemp.AuthGetToken(flickrConfig.Frob);

                flickrConfig.AuthToken = auth.Token;
                flickrConfig.UserName = auth.User.UserName;
                flickrConfig.UserID = auth.User.UserId;

                return flickrConfig;
            }
            catch (Exception)
            {
                throw;
            }

        }

        public List<FlickrSet> GetFlickrSet(FlickrConfig flickrConfig)
        {
            try
            {
                Flickr flickr = GetFlickrObject(flickrConfig);

                PhotosetCollection sets = flickr.PhotosetsGetList();

                List<ITraveller.Domain.FlickrSet> flickredSets = new List<ITraveller.Domain.FlickrSet>();

                foreach (Photoset set in sets)
                {
                    FlickrSet flickredSet = new FlickrSet
                    {
                        FlickrSetId = set.PhotosetId,
                        FlickrSetTitle = set.Title,
                        Description = set.Description,
                        FlickrSetThumbnailUrl = set.PhotosetThumbnailUrl
                    };

                    try
                    {
                        // A failure here is logged and the set is still added, so the result has
                        // one entry per set returned by Flickr.
                        flickredSet.SaveFlickrSetThumbnail();
                    }
                    catch (Exception ex)
                    {
                        this._logger.LogError(ex);
                    }

                    flickredSets.Add(flickredSet);

                }

                return flickredSets;

            }
            catch (Exception)
            {
                throw;
            }

        }

        public FlickrSetToCreate CreatePhotoSet(FlickrConfig flickrConfig, FlickrSetToCreate flickrSetsToCreate)
        {
            try
            {
                Flickr flickr = GetFlickrObject(flickrConfig);

                // The primary photo is uploaded first because creating a set needs an existing
                // photo id. If the upload succeeds but set creation throws, the photo stays
                // uploaded and IsUploadedToFlickr is already true.
                flickrSetsToCreate.SetPrimaryPhoto.FlickrPhotoId = flickr.UploadPicture(flickrSetsToCreate.SetPrimaryPhoto.FlickredPhoto.ImagePath, flickrSetsToCreate.SetPrimaryPhoto.FlickrTitle, flickrSetsToCreate.SetPrimaryPhoto.FlickrDescription, string.Empty, flickrSetsToCreate.SetPrimaryPhoto.IsPublic, false, false);
                flickrSetsToCreate.SetPrimaryPhoto.IsUploadedToFlickr = true;

                Photoset newSetCreated = flickr.PhotosetsCreate(flickrSetsToCreate.SetToCreate.FlickrSetTitle, flickrSetsToCreate.SetToCreate.Description, flickrSetsToCreate.SetPrimaryPhoto.FlickrPhotoId);

                // Both the new set and its primary photo get the returned set id, so callers can
                // link them locally.
                flickrSetsToCreate.SetToCreate.FlickrSetId = newSetCreated.PhotosetId;
                flickrSetsToCreate.SetPrimaryPhoto.FlickrSetId = newSetCreated.PhotosetId;
                flickrSetsToCreate.SetToCreate.IsPendingToCreate = false;

                return flickrSetsToCreate;

            }
            catch (Exception)
            {
                throw;
            }

        }

        public List<ITraveller.Domain.FlickrPhoto> UploadPhotoToFlickr(FlickrConfig flickrConfig, List<ITraveller.Domain.FlickrPhoto> photosToUpload)
        {
            Flickr flickr = GetFlickrObject(flickrConfig);
            

            for (int i = 0; i < photosToUpload.Count; i++)
            {
                // Entries without a local image are skipped and keep their existing id and upload
                // flag.
                if (photosToUpload[i].FlickredPhoto != null)
                {

                    photosToUpload[i].FlickrPhotoId = flickr.UploadPicture(photosToUpload[i].FlickredPhoto.ImagePath, photosToUpload[i].FlickrTitle, photosToUpload[i].FlickrDescription, string.Empty, photosToUpload[i].IsPublic, false, false);

                    // The photo is added to a set only when it already names one.
                    if (!String.IsNullOrEmpty(photosToUpload[i].FlickrSetId))
                    {
                        flickr.PhotosetsAddPhoto(photosToUpload[i].FlickrSetId, photosToUpload[i].FlickrPhotoId);
                    }

                    photosToUpload[i].IsUploadedToFlickr = true;

                }
            }

            flickr = null;
            return photosToUpload;
        }

        public List<UserPhotoComment> GetFlickrComments(FlickrConfig flickrConfig)
        {

            Flickr flickr = GetFlickrObject(flickrConfig);

            int maximumTimeHours = 0;

            if (ConfigurationSettings.AppSettings.AllKeys.Contains("CommentsPeriodInDays"))
            {
                maximumTimeHours = Convert.ToInt32(ConfigurationSettings.AppSettings["CommentsPeriodInDays"]);
            }

            // With no recorded sync, the window is 2 hours. Otherwise it is the whole hours since
            // LastSynced, truncated: a sync 90 minutes ago gives 1, and one 40 minutes ago gives
            // 0.
            if (String.IsNullOrEmpty(flickrConfig.LastSynced))
            {
                maximumTimeHours = 2;
            }
            else
            {
                DateTime startTimeInterval = Convert.ToDateTime(flickrConfig.LastSynced);
                TimeSpan testForSync = DateTime.Now.Subtract(startTimeInterval);
                maximumTimeHours = (int)testForSync.TotalHours;
            }

            List<UserPhotoComment> flickrComments = new List<UserPhotoComment>();

            // A window under one hour returns an empty list without calling Flickr. The window
            // only gates the call and does not filter the activity returned.
            if (maximumTimeHours < 1)
            {
                return flickrComments;
            }

            ActivityItemCollection photoActivity = flickr.ActivityUserPhotos();

            foreach (ActivityItem item in photoActivity)
            {
                // Each event on each photo becomes one entry, so a photo with three events yields
                // three entries that share its ProviderPhotoId.
                ActivityEvent[] events = item.Events.ToArray();

                foreach (ActivityEvent activity in events)
                {
                    UserPhotoComment userComment = new UserPhotoComment();

                    userComment.CommentOrgin = CommentOrgin.Flickr;
                    userComment.ProviderPhotoId = item.Id;
                    userComment.ProviderCommentId = activity.CommentId;
                    // Stored as text in the current culture's default date format.
                    userComment.DateAdded = activity.DateAdded.ToString();

                    // Events other than favourites and comments still produce an entry, but their
                    // Comment is not assigned.
                    if (activity.EventType == ActivityEventType.Favorite)
                    {
                        userComment.Comment = "Added as Favourite";
                    }
                    else if (activity.EventType == ActivityEventType.Comment)
                    {
                        userComment.Comment = activity.Value;
                    }

                    userComment.CommentedUserName = activity.UserName;

                    flickrComments.Add(userComment);

                }
            }

            return flickrComments;
        }
    }


    public class FlickrNotAunthenticatedException : Exception
    {
        public FlickrNotAunthenticatedException(string message) : base(message)
        { }
    }

}
