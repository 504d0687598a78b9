/*
 * Stores, edits, lists and deletes photos through the shared repository instance, and passes every
 * photo it adds or edits to IndexQueue so the search index follows the stored data. Removal uses
 * FlickrService and FacebookService. A plain call only reports whether the photo sits in either
 * upload queue. A forced call clears those queue entries and then deletes the photo. The lookup
 * methods run repository queries, and some of them are wrapped in Task.Factory.StartNew so they
 * run off the caller's thread.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using ITraveller.Domain;
using ITraveller.Persistance;
using ITraveller.InternetCommunicator;
using ITraveller.Utils.Exceptions;
using ITraveller.Utils.Logging;
using ITraveller.Indexer;

#endregion

namespace ITraveller.ApplicationLogic
{
    public class PhotoService
    {
        #region private fields

        private ILogger m_logger;

        #endregion

        #region constructor

        public PhotoService()
        {
            m_logger = Logger.DefaultLogger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the photos.
        /// </summary>
        /// <param name="photos">The photos.</param>
        /// <param name="category">The category.</param>
        public void SavePhotos(List<Photo> photos, LocalCategory category)
        {
            var repo = GenericRepository.GetRepositoryInstance();
            // Each photo gets the same category before the batch is added in one call, so both the
            // stored rows and the queued copies carry it.
            for (int i = 0; i < photos.Count; i++)
            {
                photos[i].Category = category;
            }
            repo.Add(photos);

            IndexQueue.Add(photos);
        }

        public void UpdatePhoto(Photo photo)
        {
            try
            {
                var repo = GenericRepository.GetRepositoryInstance();
                // Only Title and Description are taken from the argument; every other field keeps
                // the stored value of the photo found by ImageID.
                var photoData = repo.Single<Photo>(item => item.ImageID == photo.ImageID);

                photoData.Title = photo.Title;
                photoData.Description = photo.Description;
                // The preview image and the category thumbnail are cleared on the loaded object
                // before it is saved, as SaveUploadMarkedPhotos also does for the photos it
                // stores.
                photoData.EmptyPreviewImage();
                photoData.Category.CategoryThumbNail = null;

                repo.Update(photoData);

                IndexQueue.Add(photoData);
            }
            catch (Exception ex)
            {
                this.m_logger.LogInfo("Update - Update Photo Failed.");
                this.m_logger.LogError(ex);
                // A failure while loading, saving or queuing is logged and then rethrown to the
                // caller.
                throw;
            }
        }

        public void RemovePhoto(Photo photo, bool forceRemove)
        {
            var flickrService = new FlickrService();
            var facebookService = new FacebookService();

            // Without forceRemove nothing is deleted. The photo is only checked against both
            // upload queues, and the method returns quietly when it is in neither.
            if (!forceRemove)
            {
                var canRemove = false;
                var flickrSet = flickrService.IsPhotoInUploadQueue(photo);
                var facebookAlbum = facebookService.IsPhotoInUploadQueue(photo);
                StringBuilder sBuilder = new StringBuilder();

                // Example: a photo queued in Flickr Set 'Trip' and Facebook Album 'Beach' gives
                // "...upload queue of Flickr Set 'Trip' and Facebook Album 'Beach'".
                sBuilder.Append("The photo that you are trying to delete is in the upload queue of ");
                if (flickrSet != null)
                {
                    sBuilder.Append(string.Format("Flickr Set '{0}'", flickrSet.FlickrSetTitle));
                    canRemove = true;
                }

                if (facebookAlbum != null)
                {

                    if (flickrSet != null)
                    {
                        sBuilder.Append(" and ");
                    }
                    sBuilder.Append(string.Format("Facebook Album '{0}'", facebookAlbum.AlbumName));

                    canRemove = true;
                }

                if (canRemove)
                {
                    // canRemove is true exactly when at least one queue holds the photo, and the
                    // exception carries the built message to the caller.
                    throw new PhotoQueueRemovalException(sBuilder.ToString());
                }
            }
            else
            {
                var repo = GenericRepository.GetRepositoryInstance();

                // The Flickr queue entries for this image that are not yet uploaded are removed
                // first, then the Facebook ones through RemoveFacebookPhotoByPhoto, and only then
                // is the photo itself deleted.
                flickrService.RemoveFlickrPhotoByPhoto(photo);
                facebookService.RemoveFacebookPhotoByPhoto(photo);

                repo.Delete(photo);


            }
        }

        /// <summary>
        /// Gets all photos async.
        /// </summary>
        public Task<List<Photo>> GetAllPhotosAsync()
        {
            return Task.Factory.StartNew(() =>
                {
                    var repo = GenericRepository.GetRepositoryInstance();
                    return repo.GetAll<Photo>().ToList<Photo>();
                });
        }

        /// <summary>
        /// Gets the photos with the given image ids.
        /// </summary>
        /// <param name="imageIds">The image ids.</param>
        public List<Photo> GetPhotosByImageIds(List<Guid> imageIds)
        {
            var repo = GenericRepository.GetRepositoryInstance();
            var listToReturn = new List<Photo>();

            // There is one First query per id. An id with no stored photo is skipped, the result
            // keeps the input order, and a repeated id adds the same photo twice.
            for (var i = 0; i < imageIds.Count; i++)
            {
                var photo = repo.First<Photo>(item => item.ImageID == imageIds[i]);
                if (photo != null)
                {
                    listToReturn.Add(photo);
                }
            }


            return listToReturn;
        }

        /// <summary>
        /// Gets the photos by category.
        /// </summary>
        /// <param name="category">The category.</param>
        public Task<List<Photo>> GetPhotosByCategory(LocalCategory category)
        {
            return Task.Factory.StartNew( () =>
				 {
					 var repo = GenericRepository.GetRepositoryInstance();
					 // Photos are matched on Category.ID, not on the category object itself.
					 return repo.Find<Photo>(item => item.Category.ID == category.ID).ToList<Photo>();
				 });
        }

        /// <summary>
        /// Gets the photo by category.
        /// </summary>
        /// <param name="category">The category.</param>
        public Photo GetPhotoByCategory(LocalCategory category)
        {
            var repo = GenericRepository.GetRepositoryInstance();
            // This uses the same match as GetPhotosByCategory, but runs on the caller's thread and
            // returns only the first hit.
            return repo.First<Photo>(item => item.Category.ID == category.ID);
        }

        #endregion
    }
}
