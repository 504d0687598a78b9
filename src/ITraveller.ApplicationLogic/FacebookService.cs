using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ITraveller.Domain;
using ITraveller.Indexer;
using ITraveller.InternetCommunicator;
using ITraveller.Persistance;
using ITraveller.Utils.Logging;
using ITraveller.Windows.Messages;

namespace ITraveller.ApplicationLogic
{
    /// <summary>
    /// Signs in to Facebook, stores the access token and keeps albums, comments and the upload
    /// queue in step with the account.
    /// </summary>
    public class FacebookService
    {
        private ILogger logger;
        public FacebookService()
        {
            logger = Logger.DefaultLogger;
        }

        public Uri GetAuthenticationUri()
        {
            var fbCommunicator = new FacebookCommunicator();
            return fbCommunicator.GetStartAunthenticationUri();
        }

        public bool IsAuthenticationCompleted(Uri uri)
        {
            var fbCommunicator = new FacebookCommunicator();
            // A null result means the uri does not yet carry completed authentication details;
            // nothing is stored then.
            var facebookConfig = fbCommunicator.GetAuthenticationDetails(uri);
            if (facebookConfig != null)
            {
                var repository = GenericRepository.GetRepositoryInstance();
                // Only one FacebookConfig is kept: the first stored one gets the new token instead
                // of a second row being added.
                var existingFacebookConfig = repository.GetAll<FacebookConfig>().FirstOrDefault();
                if (existingFacebookConfig == null)
                {
                    repository.Add(facebookConfig);
                }
                else
                {
                    existingFacebookConfig.AccessToken = facebookConfig.AccessToken;
                    repository.Update(existingFacebookConfig);
                }
                // The stored config is passed when one exists, so sync updates the row already in
                // the repository. The completion event is published once the sync has finished.
                Synchronize(existingFacebookConfig ?? facebookConfig).ContinueWith(t =>
                    EventAggregatorContainer.EventAggregator.Publish(new FacebookAuthenticationCompleted()));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Synchronizes with facebook
        /// </summary>
        public async Task<int> Synchronize(FacebookConfig facebookConfig)
        {
            // Order matters: albums are refreshed first because the comment step reads albums back
            // from the repository.
            return await Task.Factory.StartNew(() =>
            {
                //retrieve all facebook albums
                GetAllFacebookAlbumsFromFacebook(facebookConfig);

                var repository = GenericRepository.GetRepositoryInstance();
                GetAllPhotoCommentsFromFacebook(facebookConfig, repository);
                UploadPhotosToFacebook(facebookConfig);
                return 0;
            });
        }


        /// <summary>
        /// Get all the albums from facebook
        /// </summary>
        private void GetAllFacebookAlbumsFromFacebook(FacebookConfig facebookConfig)
        {
            try
            {
                var fbCommunicator = new FacebookCommunicator();
                var repository = GenericRepository.GetRepositoryInstance();

                var facebookAlbums =
                    fbCommunicator.GetUserAlbums(facebookConfig);
                // All stored albums are replaced with the fresh list; if fetching fails, the
                // exception is rethrown before anything is deleted.
                repository.Delete(repository.GetAll<FacebookAlbum>().ToList());
                repository.Add(facebookAlbums);
            }
            catch (Exception ex)
            {
                logger.LogInfo("GetAllFacebookAlbums");
                logger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets all Photo comments from facebook and updates the Comments in Local db
        /// </summary>
        private void GetAllPhotoCommentsFromFacebook(FacebookConfig facebookConfig,IRepository repository)
        {
            try
            {
                // Uses the albums just written by GetAllFacebookAlbumsFromFacebook.
                var albums = GetAllFacebookAlbumsSynchronous();
                var fbCommunicator = new FacebookCommunicator();
                double newTime = 0;
                // newTime receives the time value for the comments fetched; it is only stored when
                // at least one comment came back, so an empty fetch keeps the previous
                // LastCommentTime.
                var comments = fbCommunicator.GetPhotoComments(facebookConfig, albums,
                                                                       out newTime);
                if(comments.Count > 0)
                {
                    var userCommentService = new UserCommentService();
                    userCommentService.SaveUserComments(comments);
                    facebookConfig.LastCommentTime = newTime;


                }
                // LastSynced is set even when no comments were found.
                facebookConfig.LastSynced = DateTime.Now;
                repository.Update(facebookConfig);
            }
            catch(Exception ex)
            {
                logger.LogInfo("GetAllPhotoComments From Facebook");
                logger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Uploads the facebook marked photos to facebook
        /// </summary>
        private void UploadPhotosToFacebook(FacebookConfig facebookConfig)
        {
            // Upload failures are logged and swallowed, unlike the album and comment steps, so
            // Synchronize still completes.
            try
            {
                var fbCommunicator = new FacebookCommunicator();
                var facebookMarkedPhotos = GetFacebookMarkedPhotos();
                facebookMarkedPhotos = fbCommunicator.UploadPhotosToFacebook(facebookMarkedPhotos, facebookConfig);
                // Only the photos returned by the communicator are marked as uploaded.
                UpdateUploadedPhotos(facebookMarkedPhotos);
            }
            catch(Exception ex)
            {
                logger.LogInfo("Upload Photos to Faceboo");
                logger.LogError(ex);
            }

        }

        /// <summary>
        /// Update the photos which are uploaded to facebook
        /// </summary>
        /// <param name="photosToFacebook"></param>
        private void UpdateUploadedPhotos(List<FacebookPhoto> photosToFacebook)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            //update the photos which are  uploaded for respective ids
            for (int i = 0; i < photosToFacebook.Count; i++)
            {
                // IsUploaded true keeps the photo out of GetFacebookMarkedPhotos on later syncs.
                photosToFacebook[i].IsUploaded = true;
                repository.Update(photosToFacebook[i]);
            }
        }

        /// <summary>
        /// Get the facebook albums from the db
        /// </summary>
        public async Task<List<FacebookAlbum>> GetAllFacebookAlbums()
        {
            return await Task.Factory.StartNew(() =>
            {
                var repository = GenericRepository.GetRepositoryInstance();
                return repository.GetAll<FacebookAlbum>().ToList();
            });
        }


        /// <summary>
        /// Gets all facebook albums synchronously
        /// </summary>
        public List<FacebookAlbum> GetAllFacebookAlbumsSynchronous()
        {
            var repository = GenericRepository.GetRepositoryInstance();
            return repository.GetAll<FacebookAlbum>().ToList();
        }

        /// <summary>
        /// Gets the facebook marked photos so that uploader can upload each of them
        /// </summary>
        public List<FacebookPhoto> GetFacebookMarkedPhotos()
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // The queue is every FacebookPhoto not yet uploaded, across all albums.
            var facebookMarkedPhotos = repository.Find<FacebookPhoto>(f => f.IsUploaded == false).ToList();
            return facebookMarkedPhotos;
        }

        /// <summary>
        /// Gets the facebook marked photos so that uploader can upload each of them by album
        /// </summary>
        public List<FacebookPhoto> GetFacebookMarkedPhotos(FacebookAlbum album)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // Returns the album's photos not yet uploaded.
            var facebookMarkedPhotos = repository.Find<FacebookPhoto>(f => f.AlbumId == album.Id && f.IsUploaded == false).ToList();
            return facebookMarkedPhotos;
        }

        /// <summary>
        /// Returns the facebook album associated to photo
        /// </summary>
        public FacebookAlbum IsPhotoInUploadQueue(Photo photo)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // A FacebookPhoto shares its Id with the Photo it queues; null is returned when the
            // photo is not queued or already uploaded.
            var facebookPhoto = repository.First<FacebookPhoto>(f => f.Id == photo.ImageID && f.IsUploaded == false);
            if (facebookPhoto != null)
            {
                return repository.First<FacebookAlbum>((f => f.Id == facebookPhoto.AlbumId));
            }
            return null;
        }

        /// <summary>
        /// Removes the FacebookPhoto by photo
        /// </summary>
        /// <param name="photo"></param>
        public void RemoveFacebookPhotoByPhoto(Photo photo)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            // Matches by the shared Photo Id; every match is deleted.
            var facebookPhotos = repository.Find<FacebookPhoto>(f => f.Id == photo.ImageID).ToList();
            for (int i = 0; i < facebookPhotos.Count; i++)
            {
                repository.Delete(facebookPhotos[i]);
            }
        }

        /// <summary>
        /// saving photo details for facebook upload 
        /// clears existing facebook uploaded photos
        /// Also creates additional thumbnail for unprocessed photos
        /// </summary>
        /// <param name="photosToFacebook"></param>
        public void SavePhotosForFacebookUpload(List<FacebookPhoto> photosToFacebook)
        {
            var repository = GenericRepository.GetRepositoryInstance();
            FacebookPhoto fbPhoto;
            Photo photo;
            var indexingList = new List<Photo>();
            for (int i = 0; i < photosToFacebook.Count; i++)
            {
                fbPhoto = null;
                // Updated entries load the stored row and drop its thumbnail before the new values
                // are copied in.
                if (photosToFacebook[i].EntityStatus == EntityStatus.Updated)
                {
                    fbPhoto = repository.First<FacebookPhoto>(f => f.Id == photosToFacebook[i].Id);
                    fbPhoto.PhotoThumbNail = null;
                }
                else
                {
                    fbPhoto = new FacebookPhoto();
                    fbPhoto.Id = photosToFacebook[i].Id;
                }
                fbPhoto.Description = photosToFacebook[i].Description;
                fbPhoto.FacebookId = photosToFacebook[i].FacebookId;
                fbPhoto.AlbumId = photosToFacebook[i].AlbumId;
                // Every saved entry is put back in the queue as not uploaded, including updated
                // ones.
                fbPhoto.IsUploaded = false;
                fbPhoto.IsNewlyAdded = photosToFacebook[i].IsNewlyAdded;
                fbPhoto.EntityStatus = photosToFacebook[i].EntityStatus;
                photo = photosToFacebook[i].FacebookedPhoto;
                if (photo != null)
                {
                    //remove thumbbail and preview
                    photo.ThumbnailImage = null;
                    // Image data is cleared before storing; the photo is queued for indexing
                    // instead.
                    photo.PreviewImage = null;
                    fbPhoto.FacebookedPhoto = photo;
                    indexingList.Add(photo);
                }

                if (photosToFacebook[i].EntityStatus == EntityStatus.Updated)
                {
                    repository.Update(fbPhoto);
                }
                else if (photosToFacebook[i].EntityStatus == EntityStatus.Added)
                {
                    repository.Add(fbPhoto);
                }
                else if (photosToFacebook[i].EntityStatus == EntityStatus.Deleted)
                {
                    // Deleted entries ignore the copy built above and remove the stored row by Id.
                    fbPhoto = repository.First<FacebookPhoto>(f => f.Id == photosToFacebook[i].Id);
                    repository.Delete(fbPhoto);
                }
            }
            // Indexing is queued once for all photos handled in this call.
            IndexQueue.Add(indexingList);
        }
    }
}
