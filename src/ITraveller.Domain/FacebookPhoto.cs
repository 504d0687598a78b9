using System;
using System.Linq;
using System.Windows.Media.Imaging;

using Db4objects.Db4o;

namespace ITraveller.Domain
{
    /// <summary>
    /// Links a photo on the social network to the local Photo it came from.
    /// </summary>
    public class FacebookPhoto
    {
        #region Data Members
        
        /// <summary>
        /// Transient fields are not stored by db4o, so after a load they are false and null until
        /// set again.
        /// </summary>
        [Transient]
        private bool _isNewlyAdded;
        [Transient]
        private BitmapImage _photoThumbNail;
        #endregion

        #region Properties

        /// <summary>
        /// db4o can build objects without calling a constructor, so nothing set up here can be
        /// relied on for loaded objects.
        /// </summary>
        public FacebookPhoto() { }

        /// <summary>
        /// Gets or Sets the Local Photo Identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or Sets the description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or Sets the Facebook Photo Identifier
        /// </summary>
        public string FacebookId { get; set; }

        /// <summary>
        /// Gets or Sets the facebook object Id
        /// </summary>
        public string FacebookObject_Id { get; set; }

         /// <summary>
        /// Gets or Sets the album identifier
        /// </summary>
        public string AlbumId { get; set; }     

        /// <summary>
        /// Gets or Sets the flag indicating whether the photo has been uploaded before
        /// </summary>
        public bool IsUploaded { get; set; }

        /// <summary>
        /// Gets or Sets the Photo which is attached to this photo
        /// </summary>
        public Photo FacebookedPhoto { get; set; }

        /// <summary>
        /// Gets or Sets the flag indicating whether the photo is newly added or not
        /// </summary>
        public bool IsNewlyAdded
        {
            get { return _isNewlyAdded; }
            set { _isNewlyAdded = value; }
        }

         /// <summary>
        /// Gets or Sets the Entity Status
        /// </summary>
        public EntityStatus EntityStatus { get; set; }


        /// <summary>
        /// Gets or Sets the Photo ThumbNail
        /// <remarks>
        /// This property is not persisted in the data store and retrieved from it either
        /// </remarks>
        /// </summary>
        public BitmapImage PhotoThumbNail
        {
            get { return _photoThumbNail; }
            set { _photoThumbNail = value; }
        }
 
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the thumb nail image
        /// </summary>
        /// <param name="photo">Photo</param>
        private void SetThumbnail(Photo photo)
        {
            // The URI is absolute, so ImagePath must be a full path or the Uri constructor throws.
            PhotoThumbNail = new BitmapImage();
            PhotoThumbNail.BeginInit();
            PhotoThumbNail.UriSource = new Uri(photo.ImagePath);
            PhotoThumbNail.EndInit();

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the thumb nail of the local photo attached to this facebook photo   
        /// </summary>
        /// <returns>FaceBook Photo</returns>
        public FacebookPhoto LoadThumbnail()
        { 
            //Check if there is any local photo
            if (FacebookedPhoto == null)
                return this;

            //Set the thumbNail immediatly
            SetThumbnail(FacebookedPhoto);
            
            // Returns itself so the call can be chained in a query projection; with no local photo
            // the thumbnail stays as it was.
            return this;
        }

        #endregion
    }
}
