/*
 * Builds one Lucene document per photo for the search index. The document holds a stored, analyzed
 * ImageId field that is used to find and replace the photo's entry, and one lower-cased Body
 * field. Body gathers the photo's own text, its Flickr and Facebook titles, descriptions, set or
 * album names, and its user comments, all read through the repository.
 */
using ITraveller.Domain;
using ITraveller.Persistance;

namespace ITraveller.Indexer
{
    using System;
    using System.Text;
    using System.Linq;

    using Lucene.Net.Analysis;
    using Lucene.Net.Analysis.Standard;
    using Lucene.Net.Documents;

    /// <summary>
    /// This class is responsible for the indexing the data
    /// </summary>
    internal class IndexData
    {
        /// <summary>
        /// This method returns the index data document
        /// </summary>
        /// <param name="photo"></param>
        /// <returns></returns>
        internal Document GetIndexingData(Photo photo)
        {
            // Text is gathered outside the try, so whatever was appended before a failure is still
            // written to the Body field below.
            var body = new StringBuilder();
            var doc = new Document();
            try
            {
                IRepository repository = GenericRepository.GetRepositoryInstance();


                // The worker deletes by the query ImageId:<id> before adding, so this field lets a
                // re-indexed photo replace its earlier document.
                doc.Add(new Field("ImageId", photo.ImageID.ToString(), Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                
                ////Body
                body.Append((photo.Title == null) ? string.Empty : photo.Title);
                body.Append(" " + (photo.Description == null ? string.Empty : photo.Description));
                body.Append(" " + (photo.ImageName));
                // A photo with no category adds no category name.
                body.Append(" " + (photo.Category == null ? string.Empty : photo.Category.CategoryName));
                // Each linked-source lookup has its own try, so a failure in the Flickr lookup
                // still lets the Facebook text and the comments be added.
                try
                {
                    var flickrPhoto = repository.First<FlickrPhoto>(f => f.FlickredPhoto.ImageID == photo.ImageID);
                    if (flickrPhoto != null)
                    {
                        body.Append(string.Format("{0} {1} ", (flickrPhoto.FlickrTitle == null ? string.Empty : flickrPhoto.FlickrTitle), (flickrPhoto.FlickrDescription == null ? string.Empty : flickrPhoto.FlickrDescription)));
                        // The set is looked up only when a Flickr record was found, because its id
                        // comes from that record.
                        var flickrSet = repository.First<FlickrSet>(fs=>fs.FlickrSetId == flickrPhoto.FlickrSetId);
                        if (flickrSet != null)
                        {
                            body.Append(" " + (flickrSet.FlickrSetTitle == null ? string.Empty : flickrSet.FlickrSetTitle));
                        }
                    }
                }
                catch(Exception){}
                try
                {
                    var facebookPhoto = repository.First<FacebookPhoto>(fb => fb.FacebookedPhoto.ImageID == photo.ImageID);
                    if (facebookPhoto != null)
                    {
                        body.Append(string.Format(" {0} ", facebookPhoto.Description));
                        var facebookAlbum = repository.First<FacebookAlbum>(fba => fba.Id == facebookPhoto.AlbumId);
                        if (facebookAlbum != null)
                        {
                            body.Append(" " + (facebookAlbum.AlbumName == null ? string.Empty : facebookAlbum.AlbumName));
                        }
                    }
                }
                catch(Exception){}
                body.Append(GetPhotoComments(photo, repository));
            }
            catch (Exception ex)
            {
            }
            // This is added after the try, so the photo gets a document with its ImageId even when
            // every lookup failed. The text is lower-cased to match GetWildCardQuery, which
            // lower-cases the search string; for example, a title "Paris" is stored as "paris".
            doc.Add(new Field("Body", body.ToString().ToLower(), Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));

            return doc;
        }

        /// <summary>
        /// Gets the photo comments.
        /// </summary>
        /// <param name="photo">The photo.</param>
        /// <param name="repository">The repository.</param>
        /// <returns></returns>
        private string GetPhotoComments(Photo photo, IRepository repository)
        {
            // Gathers every comment on the photo as a space-led pair of user name and comment
            // text. With no comments the loop adds nothing, and an empty string is returned.
            var comments = repository.Find<UserPhotoComment>(c => c.LocalPhoto.ImageID == photo.ImageID).ToList();
            if (comments == null)
            {
                return string.Empty;
            }
            string commentsString = string.Empty;
            for (int i = 0; i < comments.Count; i++)
            {
                commentsString += " " + comments[i].CommentedUserName + " " + comments[i].Comment;
            }
            return commentsString;
        }
        
    }
}
