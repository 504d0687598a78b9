/*
 * Stores comments fetched from Flickr and Facebook in the repository, linking each one to its
 * local photo, and lists the stored comments of a photo. SaveUserComments skips any comment
 * already stored and finds the local photo through the provider photo record. It then adds the
 * comment and counts new comments per local photo. After the loop it publishes one
 * NewCommentsAdded event for the batch, raises each affected photo's CommentCount and queues those
 * photos for indexing. Each public method gets its own repository from GenericRepository.
 * TempComments builds two unsaved sample comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ITraveller.Domain;
using ITraveller.Persistance;
using ITraveller.Utils.Logging;
using ITraveller.Windows.Messages;
using ITraveller.Utils;
using ITraveller.Indexer;

namespace ITraveller.ApplicationLogic
{
    public class UserCommentService
    {
        ILogger TraceLogger;
        Object commentCountChangeLocker = new Object();
        public UserCommentService()
        {
            // The logger records failures in SaveUserComments, which does not rethrow them.
            TraceLogger = Logger.DefaultLogger;
        }

        /// <summary>
        /// The query runs on a task started by Task.Factory.StartNew. Comments with no LocalPhoto
        /// are excluded, and the result is an empty list when nothing matches.
        /// </summary>
        public async Task<List<UserPhotoComment>> GetAllPhotoComments(Photo photo)
        {
            return await Task.Factory.StartNew(() =>
            {
                var repository = GenericRepository.GetRepositoryInstance();
                return repository.Find<UserPhotoComment>(c => c.LocalPhoto != null && c.LocalPhoto.ImageID == photo.ImageID).ToList();
            });
        }


        /// <summary>
        /// A stored comment counts as the same when user name, text and DateAdded all match. Any
        /// exception from the lookup is read as no match, so that comment gets saved.
        /// </summary>
        bool CommentExists(UserPhotoComment comment, IRepository repository)
        {
            try
            {
                UserPhotoComment userComment = repository.First<UserPhotoComment>(x => x.CommentedUserName == comment.CommentedUserName
                    && x.Comment == comment.Comment
                    && x.DateAdded == comment.DateAdded);

                if (userComment != null)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        public void SaveUserComments(List<UserPhotoComment> userComments)
        {
            // An empty list returns before any repository, event or index work; a null list throws
            // on Count.
            if (userComments.Count <= 0)
                return;
            else
            {
                List<UserPhotoComment> newComments = new List<UserPhotoComment>();
                
                // Keyed by local ImageID, so a photo receiving three comments in one batch is
                // updated once with +3.
                Dictionary<Guid, int> photoIdAndCommentCount = new Dictionary<Guid, int>();
                IRepository repository=GenericRepository.GetRepositoryInstance();

                // Declared outside the loop, so a comment of any other origin keeps the photo
                // resolved for an earlier comment, or null if none was resolved yet.
                Photo photo = null;

                FlickrPhoto flickrPhoto = null;
                FacebookPhoto facebookPhoto = null;

                for (int i = 0; i < userComments.Count; i++)
                {
                    if (!CommentExists(userComments[i], repository))
                    {
                        flickrPhoto = null;
                        facebookPhoto = null;

                        if (userComments[i].CommentOrgin == CommentOrgin.Flickr)
                        {
                            try
                            {
                                // With no Flickr record, no linked local photo, or a failing
                                // lookup, the comment is skipped: not added, not counted, not
                                // published.
                                flickrPhoto = repository.First<FlickrPhoto>(x => x.FlickrPhotoId == userComments[i].ProviderPhotoId);

                                if (flickrPhoto != null && flickrPhoto.FlickredPhoto != null)
                                {
                                    photo = flickrPhoto.FlickredPhoto;
                                }
                                else
                                    continue;
                            }
                            catch (Exception ex)
                            {
                                continue;
                            }
                        }
                        else if (userComments[i].CommentOrgin == CommentOrgin.Facebook)
                        {
                            try
                            {
                                // Same rule as the Flickr branch, matching the provider id against
                                // FacebookObject_Id.
                                facebookPhoto = repository.First<FacebookPhoto>(x => x.FacebookObject_Id == userComments[i].ProviderPhotoId);

                                if (facebookPhoto != null && facebookPhoto.FacebookedPhoto != null)
                                {
                                    photo = facebookPhoto.FacebookedPhoto;
                                }
                                else
                                    continue;
                            }
                            catch (Exception ex)
                            {
                                continue;
                            }
                        }

                        userComments[i].LocalPhoto = photo;

                        
                         // The comment is added before counting, so a failure in the counting step
                         // below leaves it stored and in the event list.
                         repository.Add<UserPhotoComment>(userComments[i]);

                         newComments.Add(userComments[i]);

                        
                        // If LocalPhoto is null, reading ImageID throws. The error is logged here
                        // and the photo's count is not raised for that comment.
                        try
                        {
                            if (photoIdAndCommentCount.ContainsKey(userComments[i].LocalPhoto.ImageID))
                            {
                                photoIdAndCommentCount[userComments[i].LocalPhoto.ImageID] += 1;
                            }
                                
                            
                            else
                                photoIdAndCommentCount.Add(userComments[i].LocalPhoto.ImageID, 1);

                            
                        }
                        catch (Exception ex)
                        {
                            TraceLogger.LogInfo("error saving comments.");
                            TraceLogger.LogError(ex);
                        }
                    }
                }

                // Published only when at least one comment was new, and before comment counts are
                // written.
                if(newComments.Count>0)
                    EventAggregatorContainer.EventAggregator.Publish<NewCommentsAdded>(new NewCommentsAdded(newComments));

                // One failing lookup or update ends the loop, so later photos and the index queue
                // call are skipped; the error is only logged.
                try
                {
                    List<Photo> updatedPhotos = new List<Photo>();

                    foreach (Guid photoId in photoIdAndCommentCount.Keys)
                    {
                        // Each photo is read again by ImageID; a missing one is left out of both
                        // the update and the index list.
                        Photo photoToUpdate = repository.First<Photo>(x => x.ImageID == photoId);

                        if (photoToUpdate != null)
                        {
                            // The new comments for that photo in this batch are added to its
                            // count. For example, two new comments on a photo with 1 give 3.
                            photoToUpdate.CommentCount += photoIdAndCommentCount[photoId];

                            repository.Update<Photo>(photoToUpdate);

                            updatedPhotos.Add(photoToUpdate);
                        }
                    }

                    // Runs even when the list is empty.
                    IndexQueue.Add(updatedPhotos);
                }
                catch (Exception ex)
                {
                    TraceLogger.LogInfo("error saving comments.");
                    TraceLogger.LogError(ex);
                }
            }
        }


        /// <summary>
        /// Both comments use the current date in short form and are not added to the repository.
        /// The repository needs at least two photos, or indexing photoes throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<UserPhotoComment> TempComments()
        {
            IRepository repository = GenericRepository.GetRepositoryInstance();

            List<Photo> photoes = repository.GetAll<Photo>().ToList();
            
            List<UserPhotoComment> temp_comments=new List<UserPhotoComment>();
            UserPhotoComment comment1=new UserPhotoComment();

            comment1.CommentOrgin=CommentOrgin.Facebook;
            comment1.CommentedUserName="john doe";
            comment1.DateAdded=DateTime.Now.ToShortDateString();
            comment1.Comment="test comment one";
            comment1.LocalPhoto=photoes[0];


            UserPhotoComment comment2 = new UserPhotoComment();

            comment2.CommentOrgin = CommentOrgin.Flickr;
            comment2.CommentedUserName = "john doe";
            comment2.DateAdded = DateTime.Now.ToShortDateString();
            comment2.Comment = "test comment from flickr";
            comment2.LocalPhoto = photoes[1];


            temp_comments.Add(comment1);
            temp_comments.Add(comment2);

            return temp_comments;
        }
    }
}
