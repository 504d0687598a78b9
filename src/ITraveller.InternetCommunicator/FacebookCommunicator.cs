/*
 * Wraps the Facebook SDK to sign a user in through OAuth, read their photo albums and photo
 * comments, and upload photos. GetStartAunthenticationUri builds the login address; the caller
 * sends the user there and hands the redirect address to GetAuthenticationDetails, which returns a
 * FacebookConfig holding the access token. Each later call builds its own FacebookClient from that
 * token, runs FQL queries whose conditions are joined with OR, and maps the JSON rows onto domain
 * objects. Comment reads are incremental: only comments newer than LastCommentTime are fetched,
 * and the newest time seen comes back through an out parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Text;
using Facebook;
using ITraveller.Domain;
using ITraveller.Utils.Logging;
using ITraveller.Utils;
using HttpMethod = Facebook.HttpMethod;

namespace ITraveller.InternetCommunicator
{
    /// <summary>
    /// Keeps no per-user session between calls; every Facebook call takes its access token from the
    /// FacebookConfig passed in.
    /// </summary>
    public class FacebookCommunicator
    {
        private FacebookClient _facebookClient;
        private ILogger _logger;

        private string appID = "YOUR_FACEBOOK_APP_ID";
        private string apiSecretKey = "YOUR_FACEBOOK_API_SECRET";
        private string apiKey = "YOUR_FACEBOOK_API_KEY";
        /// <summary>
        /// Sent as the scope parameter of the login address, so these are the permissions the user
        /// is asked to grant.
        /// </summary>
        private string requestedFbPermissions = "user_photos, publish_stream,user_about_me,offline_access";
      
        public FacebookCommunicator()
        {
            _logger = Logger.DefaultLogger;
        }

        /// <summary>
        /// Gets the facebook redirect url to get authenticated. 
        /// Must be called before calling GetAuthenticationDetails(Uri uri)
        /// </summary>
        /// <returns></returns>
        public Uri GetStartAunthenticationUri()
        {
            // Asking for response_type token makes Facebook put the access token straight into the
            // redirect address, which is why GetAuthenticationDetails can read it from the Uri
            // alone.
            var fbOAuthCient = new FacebookOAuthClient() { ClientId = appID };
            IDictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "display", "popup" },
                { "response_type", "token" },
                { "scope", requestedFbPermissions},
            };
            return fbOAuthCient.GetLoginUrl(parameters);
        }


        /// <summary>
        /// Populates the facebookconfig with the details from the results of the redirection to facebook for authentication.
        /// Calls to this method must follow a call to GetStartAunthenticationUri()
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public FacebookConfig GetAuthenticationDetails(Uri uri)
        {
            FacebookOAuthResult oauthResult;
            // An address that does not parse as an OAuth result gives null rather than an error.
            if (FacebookOAuthResult.TryParse(uri, out oauthResult))
            {
                if (oauthResult.IsSuccess)
                {
                    var config = new FacebookConfig();
                    config.AccessToken = oauthResult.AccessToken;
                    return config;
                }
                else
                {
                    var errorMessage = oauthResult.ErrorDescription;
                    // A failed sign-in reported by Facebook becomes a plain Exception whose
                    // message is Facebook's error description.
                    throw new Exception(errorMessage);
                }
            }
            return null;
        }

        public List<FacebookAlbum> GetUserAlbums(FacebookConfig facebookConfig)
        {
            try
            {
                var fb = new FacebookClient(facebookConfig.AccessToken);
                // One row per album owned by the signed-in user; the cast throws if the result is
                // not an array, and the outer catch logs and rethrows it.
                var result = (JsonArray)fb.Query("select aid,name,object_id,link from album where owner=me()");
                var albums = new List<FacebookAlbum>();
                // AppSettings yields null for a missing key, so the built-in template applies; {0}
                // takes the album object id and {1} the access token.
                string imgurlFormat = ConfigurationSettings.AppSettings["FacebookAlbumPictureUrl"] ?? "https://graph.facebook.com/{0}/picture?access_token={1}";
                foreach (JsonObject obj in result)
                {
                    var album = new FacebookAlbum();
                    album.AlbumName = ((string)obj["name"]);
                    // The match is case-sensitive, and matching albums are skipped entirely: no
                    // cover is downloaded and they are not returned.
                    if (!album.AlbumName.Contains("Profile Pictures"))
                    {
                        album.Id = (string)obj["object_id"];
                        album.AlbumId = (string)obj["aid"];


                   
                        //save the thumbnail
                        using var imageClient = new WebClient();
                        // Builds the cover picture address from the album object id and the access
                        // token; a relative address is resolved against the working directory.
                        var imageUrl = new Uri(new Uri(Environment.CurrentDirectory + Path.DirectorySeparatorChar), string.Format(imgurlFormat, album.Id, facebookConfig.AccessToken));
                        // The download sits outside the inner try, so a failed download ends the
                        // whole method through the outer catch; only a failure while saving the
                        // cover is tolerated.
                        var responseBytes = imageClient.DownloadData(imageUrl);
                        try
                        {
                            album.SaveFacebookAlbumCover(responseBytes);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogInfo("Error while saving Facebook Album Thumbnail");
                            _logger.LogError(ex);
                        }
                        // The album is returned even when its cover could not be saved.
                        albums.Add(album);
                    }
                }

                return albums;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while fetching Albums from Facebook");
                _logger.LogError(ex);
                // Rethrowing with throw keeps the original exception and stack trace for the
                // caller.
                throw;
            }
        }

        /// <summary>
        /// Returns comments on photos in the given albums posted after
        /// facebookConfig.LastCommentTime, with commenter names filled in where Facebook returns
        /// them.
        /// </summary>
        public List<UserPhotoComment> GetPhotoComments(FacebookConfig facebookConfig, List<FacebookAlbum> albums,out double lastCommentTime)
        {
            try
            {

                var fb = new FacebookClient(facebookConfig.AccessToken);
                var sbOrClause = new StringBuilder();
                var orClause = string.Empty;
                string graphSqlCommentStr = "select post_id, id, text, username,fromid,time,object_id from comment where time>{0} and object_id in(select object_id from photo where {1})";
                // Builds the album condition, e.g. albums with AlbumId x and y give "aid=x or
                // aid=y"; the separator is empty only before the first term.
                foreach (FacebookAlbum fbAlbm in albums)
                {
                    sbOrClause.Append(orClause);
                    sbOrClause.Append("aid="+fbAlbm.AlbumId);
                    orClause = " or ";
                }
                // The time test is strictly greater, so a comment posted exactly at the stored
                // time is not fetched again.
                graphSqlCommentStr = string.Format(graphSqlCommentStr, facebookConfig.LastCommentTime, sbOrClause.ToString());
                var result = fb.Query(graphSqlCommentStr);
                var userIdsToSearch = new StringBuilder();
                orClause = string.Empty;
                var photoComments = new List<UserPhotoComment>();
                // Starts at the stored time, so lastCommentTime keeps the previous value when no
                // comment parses.
                double maxCommnetTime = facebookConfig.LastCommentTime;
                // Each row is parsed on its own; a row that fails is logged and skipped, adds no
                // user id and does not move the newest time.
                foreach (dynamic obj in result)
                {
                    try
                    {
                        var photoComment = new UserPhotoComment();
                        photoComment.Comment = (string)((JsonObject)obj)["text"];
                        photoComment.CommentOrgin = CommentOrgin.Facebook;
                        photoComment.ProviderCommentId = (string)((JsonObject)obj)["id"];
                        photoComment.ProviderPhotoId = (string)((JsonObject)obj)["object_id"];
                        photoComment.CommentedUserId = (string)((JsonObject)obj)["fromid"];
                        // The time arrives as Unix seconds in a string; only the culture-formatted
                        // short date is kept on the comment.
                        var dateTime = Converters.ConvertFromUnixTimestamp(Convert.ToDouble((string)((JsonObject)obj)["time"]));
                        photoComment.DateAdded = dateTime.ToShortDateString();
                        // Only comments with a commenter id feed the name lookup, e.g. ids 5 and 7
                        // give " uid=5 OR  uid=7".
                        if (!string.IsNullOrEmpty(photoComment.CommentedUserId))
                        {
                            userIdsToSearch.Append(orClause + " uid=" + photoComment.CommentedUserId);
                            orClause = " OR ";
                        }
                        //Save the time for next comment to show
                        if (maxCommnetTime < Convert.ToInt32((string)((JsonObject)obj)["time"]))
                        {
                            maxCommnetTime = Convert.ToInt32((string)((JsonObject)obj)["time"]);
                        }
                        photoComments.Add(photoComment);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogInfo("Error while parsing comment Jason Array");
                        _logger.LogError(ex);
                    }
                    
                }
                lastCommentTime = maxCommnetTime;
                // A second query fills in the names; if it throws, the outer catch logs and
                // rethrows.
                photoComments = AssignUserNames(photoComments, userIdsToSearch.ToString(), fb);
                
                return photoComments;
            }
            catch (Exception ex)
            {
                _logger.LogInfo("Authentication exception while fetching Comments from Facebook");
                _logger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Assigns the names of the commentor to the photo comments
        /// </summary>
        /// <param name="photoComments"></param>
        /// <param name="userIdsToSearch"></param>
        /// <param name="fbClient"></param>
        /// <returns></returns>
        private List<UserPhotoComment> AssignUserNames(List<UserPhotoComment> photoComments, string userIdsToSearch, FacebookClient fbClient)
        {
            // With no comments or no ids there is nothing to look up, so no query is sent and the
            // list is returned unchanged.
            if (photoComments.Count <= 0 || string.IsNullOrEmpty(userIdsToSearch))
            {
                return photoComments;
            }
            string graphSqlUserNameStr = "select uid, name from user where {0}";
            graphSqlUserNameStr = string.Format(graphSqlUserNameStr, userIdsToSearch);
            var usernameResult = fbClient.Query(graphSqlUserNameStr);

            //Assign comment names
            var commentorsName = new StringBuilder();
            var commentedUserId = new StringBuilder();
            
            // Each user row names every comment with the same uid, so one commenter with several
            // comments is resolved by a single row; comments whose uid comes back in no row keep
            // their name unset.
            foreach (dynamic userName in usernameResult)
            {
                // The builders are reused for every row, so clearing them stops the previous row's
                // uid and name from running into this one.
                commentedUserId.Clear();
                commentorsName.Clear();

                commentedUserId.Append((string)((JsonObject)userName)["uid"]);
                commentorsName.Append((string)((JsonObject)userName)["name"]);
                //Assign this userName to the related comments;
                for (int i=0;i<photoComments.Count;i++)
                {
                    if(photoComments[i].CommentedUserId == commentedUserId.ToString())
                    {
                        photoComments[i].CommentedUserName = commentorsName.ToString();
                    }
                }
            }
            return photoComments;
        }

        /// <summary>
        /// Posts each photo that has a FacebookedPhoto to its album, stores the returned object id,
        /// then looks up each photo's pid; the same list is returned with its items updated in
        /// place.
        /// </summary>
        public List<FacebookPhoto> UploadPhotosToFacebook(List<FacebookPhoto> photosToUpload, FacebookConfig config)
        {
            var fb = new FacebookClient(config.AccessToken);
            var sbPhotoObjectId = new StringBuilder();
            var orClause = string.Empty;
                // One parameter object serves every upload; message and source are overwritten on
                // each pass, so each post carries the current photo's values.
                dynamic @params = new ExpandoObject();
                for (int i = 0; i < photosToUpload.Count; i++)
                {
                    // Entries without a FacebookedPhoto are left untouched but stay in the
                    // returned list.
                    if (photosToUpload[i].FacebookedPhoto != null)
                    {
                        try
                        {
                            FacebookMediaObject mediaObject;
                            // The whole image file is read into memory and always sent as
                            // image/jpeg, whatever the file holds.
                            byte[] data = File.ReadAllBytes(photosToUpload[i].FacebookedPhoto.ImagePath);
                            @params.message = photosToUpload[i].Description;
                            mediaObject = new FacebookMediaObject
                                              {
                                                  FileName = photosToUpload[i].FacebookedPhoto.ImageName,
                                                  ContentType = "image/jpeg"
                                              };
                            mediaObject.SetValue(data);
                            @params.source = mediaObject;
                            dynamic uploadResult = fb.Api(
                                string.Format("/{0}/photos", photosToUpload[i].AlbumId),
                                @params, HttpMethod.Post);
                            photosToUpload[i].FacebookObject_Id = (string)((JsonObject)uploadResult)["id"];
                            // Only uploads that succeeded reach this point, so the pid lookup
                            // covers just those photos; a failed upload is logged and the loop
                            // moves on.
                            sbPhotoObjectId.Append(orClause + " object_id=" + photosToUpload[i].FacebookObject_Id);
                            orClause = " OR ";
                        }
                        catch (Exception ex)
                        {
                            _logger.LogInfo("Error while uploading photos to facebook");
                            _logger.LogError(ex);
                        }
                       
                    }
                }
                // This call is not wrapped here, so an error that AssignPhotoObjectId rethrows
                // leaves this method.
                photosToUpload = AssignPhotoObjectId(photosToUpload, sbPhotoObjectId.ToString(), fb);
            return photosToUpload;

        }

        /// <summary>
        /// Matches each uploaded photo's object id back to its pid and stores the pid in
        /// FacebookId.
        /// </summary>
        private List<FacebookPhoto> AssignPhotoObjectId(List<FacebookPhoto> photosUploaded, string idClause, FacebookClient fbClient)
        {
            try
            {
                // No query is sent when the list is empty or no upload succeeded.
                if (photosUploaded.Count <= 0 || string.IsNullOrEmpty(idClause))
                {
                    return photosUploaded;
                }
                string graphSqlPhotoObjectIdQuery = "Select object_id,pid from photo where {0}";
                graphSqlPhotoObjectIdQuery = string.Format(graphSqlPhotoObjectIdQuery, idClause);
                var objectIdResult = fbClient.Query(graphSqlPhotoObjectIdQuery);
                var photoObjectId = new StringBuilder();
                var photoId = new StringBuilder();

                foreach (dynamic objectIdResultItem in objectIdResult)
                {
                    photoId.Clear();
                    photoObjectId.Clear();

                    photoId.Append((string)((JsonObject)objectIdResultItem)["pid"]);
                    photoObjectId.Append((string)((JsonObject)objectIdResultItem)["object_id"]);
                    //Assign this pid to the related photos
                    for (int i = 0; i < photosUploaded.Count; i++)
                    {
                        // Comparison is by string equality on the object id returned by the
                        // upload; photos whose id is not returned keep FacebookId unchanged.
                        if (photosUploaded[i].FacebookObject_Id == photoObjectId.ToString())
                        {
                            photosUploaded[i].FacebookId = photoId.ToString();
                        }
                    }
                }
                return photosUploaded;
            }
            catch (Exception ex)
            {
                _logger.LogInfo("Error while fetching the object_id for the photo");
                _logger.LogError(ex);
                // Logged, then rethrown to the uploader with its original stack trace.
                throw;
            }
        }
        #region For testing

        /// <summary>
        /// Runs the album fetch for its side effects, such as saving covers, and discards the
        /// resulting list.
        /// </summary>
        public void GetTestInfo(FacebookConfig config)
        {
            GetUserAlbums(config);
        }

        public void IsConnected()
        {
        }
        #endregion
    }



}
