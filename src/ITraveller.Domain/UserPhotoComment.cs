/*
 * Holds a comment taken from a photo provider, with the commenter, the text, the provider ids and
 * the local Photo it belongs to. The constructor gives each new instance a fresh Guid Id.
 * LoadThumbnailImage copies the thumbnail from the local photo's GetPhotoWithThumbnail result and
 * returns the same object, so the call can be chained.
 */
using System;
using System.Windows.Media.Imaging;

namespace ITraveller.Domain
{
    public class UserPhotoComment
    {
        #region Datamembers
        private BitmapImage _thumbnailImage;
       

        #endregion

        #region Public Constructor
        public UserPhotoComment()
        {
            Id = Guid.NewGuid();
        }
        #endregion
      
        #region Properties

        public Guid Id { get; set; }

        public string ProviderCommentId { get; set; }

        public string CommentedUserName { get; set; }

        public string CommentedUserId { get; set; }

        public string Comment { get; set; }
        
        /// <summary>
        /// DateAdded is kept as a string, so it is neither parsed nor checked here.
        /// </summary>
        public string DateAdded { get; set; }

        public string ProviderPhotoId { get; set; }

        public Photo LocalPhoto { get; set; }

        public CommentOrgin CommentOrgin { get; set; }        

        public BitmapImage ThumbnailImage
        {
            get { return _thumbnailImage; }
            set { _thumbnailImage = value; }
        }
        #endregion

        #region Public Methods
        public  UserPhotoComment LoadThumbnailImage()
        {
            //Retrieve the thumnail images for the photo
            if (LocalPhoto != null)
            {
                //Try to load the thumnail image
                Photo photoWithThumbnail = LocalPhoto.GetPhotoWithThumbnail();

                // This runs only when LocalPhoto is set; otherwise ThumbnailImage keeps its
                // earlier value.
                ThumbnailImage = photoWithThumbnail.ThumbnailImage;
            }

            return this;            
        }
        #endregion
   
    }
}
