/*
 * Holds a photo record that db4o stores with transparent activation. Each stored property calls
 * Activate before it touches its field, and Activate forwards the call to whatever activator Bind
 * attached. The two bitmaps are never stored: GetPhotoWithThumbnail and GetPhotoWithPreviewImage
 * build them from ImagePath, and EmptyPreviewImage or Dispose clears them again. GetMetaData
 * passes the photo to a PhotoMetaData reader, which opens the same ImagePath on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Db4objects.Db4o.Activation;
using Db4objects.Db4o;
using Db4objects.Db4o.TA;

namespace ITraveller.Domain
{
    /// <summary>
    /// Persisted photo whose image fields are transient and reloaded on demand. Dispose only drops
    /// references to those images.
    /// </summary>
    public class Photo : IDisposable, IActivatable
    {
        private Guid                            _imageID;
        private string                          _imageName;
        private string                          _title;
        private string                          _description;
        private Uri                             _uri;
        private string                          _imagePath;
        private LocalCategory                   _category;
        private int                             _commentCount;
        /// <summary>
        /// Transient keeps the bitmaps out of the database; after an object is retrieved they are
        /// null until one of the loaders rebuilds them from ImagePath.
        /// </summary>
        [Transient]
        private BitmapImage                     _thumbnailImage;
        [Transient]
        private BitmapImage                     _previewImage;
        private string                          _flickrSetName;

        /// <summary>
        /// The activator is runtime state supplied through Bind, so it is transient and is never
        /// saved with the photo.
        /// </summary>
        [Transient]
        private IActivator _activator;

        public delegate void LoadImage();
        public Photo()
        {
            // A new photo has no activator yet, so the Activate call inside the setter does
            // nothing here and the Guid is simply stored.
            this.ImageID = Guid.NewGuid();
        }

        /// <summary>
        /// Every stored property follows this pattern: Activate(Read) before returning a field and
        /// Activate(Write) before assigning one, so the bound activator can load the fields first
        /// and record the change.
        /// </summary>
        public Guid ImageID
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _imageID;
            }

            set
            {
                Activate(ActivationPurpose.Write);
                _imageID = value;
            }
        }

        public string ImageName
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _imageName;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _imageName = value;
            }
        }

        public string Title
        {
            get 
            {
                Activate(ActivationPurpose.Read);
                return _title;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _title = value;
            }
        }

        public string Description
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _description;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _description = value;
            }
        }

        public Uri Uri
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _uri;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _uri = value;
            }
        }

        public string ImagePath 
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _imagePath;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _imagePath = value;
            }
            
        }

        public LocalCategory Category
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _category;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _category = value;
            }
            
        }

        public int CommentCount
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _commentCount;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _commentCount = value;
            }
        }

        /// <summary>
        /// The image properties skip Activate because their fields are transient and there is
        /// nothing to load from storage.
        /// </summary>
        public BitmapImage ThumbnailImage
        {
            get
            {
                return _thumbnailImage;
            }
            set
            {
                _thumbnailImage = value;
            }
        }

        /// <summary>
        /// Nothing in this class assigns it, so it stays null.
        /// </summary>
        public byte[] ThumbnailImageByteArray { get; private set; }

        public BitmapImage PreviewImage
        {
            get
            {
                return _previewImage;
            }
            set
            {
                _previewImage = value;
            }
        }

        /// <summary>
        /// Clears the same two references as Dispose; the next loader call builds fresh images.
        /// </summary>
        public void EmptyPreviewImage()
        {
            this.PreviewImage = null;
            this.ThumbnailImage = null;
        }


        /// <summary>
        /// Always returns this; on failure ThumbnailImage is null rather than an exception being
        /// thrown.
        /// </summary>
        public Photo GetPhotoWithThumbnail()
        {
            // A fresh BitmapImage is needed each time, because LoadImageThumbnail runs BeginInit
            // and EndInit on it and an initialised image cannot be initialised again.
            this.ThumbnailImage = new BitmapImage();
            LoadImageThumbnail();
            
            return this;
        }

        /// <summary>
        /// The image is decoded on load, before the stream is disposed.
        /// </summary>
        public BitmapImage ConvertByteArrayToBitMapImage(byte[] imageByteArray)
        {
            BitmapImage biImg = new BitmapImage();
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(imageByteArray))
            {
                biImg.BeginInit();
                biImg.CacheOption = BitmapCacheOption.OnLoad;
                biImg.StreamSource = memoryStream;
                biImg.EndInit();
            }

            return biImg;
        }

        private void LoadImageThumbnail()
        {
            try
            {
                this.ThumbnailImage.BeginInit();
                // A null ImagePath or a relative path makes the Uri constructor throw, and the
                // catch below turns that into a null thumbnail.
                this.ThumbnailImage.UriSource = new Uri(this.ImagePath);
                // Decodes at a height of 50 pixels to keep the thumbnail small.
                this.ThumbnailImage.DecodePixelHeight = 50;
                this.ThumbnailImage.EndInit();
            }
            catch (Exception)
            {
                this.ThumbnailImage = null;
            }
        }

        public Photo GetPhotoWithPreviewImage()
        {
            try
            {

                // Full-size decode; any failure, such as a missing path, leaves PreviewImage null.
                this.PreviewImage = new BitmapImage();
                this.PreviewImage.BeginInit();
                this.PreviewImage.UriSource = new Uri(this.ImagePath);
                this.PreviewImage.EndInit();
                return this;
            }
            catch (Exception)
            {
                this.PreviewImage = null;
                return this;
            }
        }
    
        /// <summary>
        /// Exceptions raised while reading the file are not caught here, so they reach the caller
        /// through the await; on success the list holds ten header/value rows.
        /// </summary>
        public async Task<List<PhotoMetaData>> GetMetaData()
        {
            var metaObj = new PhotoMetaData(this);
            return await metaObj.GetPhotoMetaData();
        }

        /// <summary>
        /// Only an empty string is replaced by the placeholder; a null value is returned as null.
        /// </summary>
        public string FlickrSetName
        {
            get
            {
                if (_flickrSetName == String.Empty)
                {
                    _flickrSetName = "Not added to Flickr";
                }

                return _flickrSetName;
            }
        }


        public void Dispose()
        {
            this.PreviewImage = null;
            this.ThumbnailImage = null;
        }

        /// <summary>
        /// When no activator is bound, as for a photo that has not been stored or retrieved, this
        /// does nothing and the fields are read directly.
        /// </summary>
        public void Activate(ActivationPurpose purpose)
        {
            if (_activator != null)
            {
                _activator.Activate(purpose);
            }
        }

        public void Bind(IActivator activator)
        {
            // Binding the activator already held is a no-op, so repeated binds are harmless.
            if (ReferenceEquals(_activator, activator))
            {
                return;
            }

            // Replacing one non-null activator with a different one is refused; the object first
            // has to be unbound by passing null.
            if (activator != null && _activator != null)
            {
                throw new System.InvalidOperationException();
            }

            // Reached either when the first activator is bound or when null is passed to unbind,
            // which then makes Activate a no-op.
            _activator = activator;
        }
    }
}
