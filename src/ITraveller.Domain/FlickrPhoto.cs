/*
 * Tracks one photo's Flickr upload state for db4o storage, linking a local Photo to its Flickr id,
 * set, title, description and visibility. It uses db4o transparent activation: the persisted
 * properties call Activate before each read or write so the bound activator can load fields on
 * demand and track changes. Fields marked Transient, such as the thumbnail and the newly-added
 * flag, are kept in memory only. LoadThumbnail fills the thumbnail, reusing the linked Photo's
 * cached image when it has one and otherwise decoding the image file.
 */
using System;
using System.Windows.Media.Imaging;
using Db4objects.Db4o.TA;
using Db4objects.Db4o.Activation;
using Db4objects.Db4o;

namespace ITraveller.Domain
{
    public class FlickrPhoto : IActivatable
    {
        private Guid                    _id;
        /// <summary>
        /// Transient, so db4o keeps this flag in memory only and never writes it.
        /// </summary>
        [Transient]
        private bool                    _isNewlyAdded;
        private string                  _flickrPhotoId;
        private Photo                   _flickredPhoto;
        private bool                    _isPublic;
        private bool                    _isUploadedToFlickr;
        private string                  _flickrTitle;
        private string                  _flickrDescription;
        [Transient]
        private BitmapImage             _photoThumbNail;


        /// <summary>
        /// Set by db4o through Bind; until then it is null, which makes Activate a no-op.
        /// </summary>
        [Transient]
        private IActivator              _activator;

        /// <summary>
        /// Runs before any activator is bound, so the Activate calls in these setters do nothing.
        /// Every new instance gets a fresh Guid, starts as EntityStatus.Updated, and has all flags
        /// false.
        /// </summary>
        public FlickrPhoto()
        {
            this.Id                 = Guid.NewGuid();
            this.IsPublic           = false;
            this.IsUploadedToFlickr = false;
            this.IsNewlyAdded       = false;
            this.EntityStatus       = EntityStatus.Updated;
        }

        public Guid Id
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _id;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _id = value;
            }
        }

        public bool IsNewlyAdded
        {
            get
            {
                return _isNewlyAdded;
            }
            set
            {
                _isNewlyAdded = value;
            }
        }

        /// <summary>
        /// Auto-properties like this one and FlickrSetId skip Activate, unlike the field-backed
        /// properties around them.
        /// </summary>
        public EntityStatus EntityStatus { get; set; }


        public string FlickrSetId { get; set; }

        public string FlickrPhotoId
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _flickrPhotoId;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _flickrPhotoId = value;
            }
        }

        public Photo FlickredPhoto
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _flickredPhoto;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _flickredPhoto = value;
            }
        }

        public bool IsPublic
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _isPublic;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _isPublic = value;
            }
        }

        public bool IsUploadedToFlickr
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _isUploadedToFlickr;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _isUploadedToFlickr = value;
            }
        }

        public string FlickrTitle
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _flickrTitle;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _flickrTitle = value;
            }
        }

        public string FlickrDescription
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _flickrDescription;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _flickrDescription = value;
            }
        }

        public BitmapImage PhotoThumbNail
        {
            get
            {
                return _photoThumbNail;
            }
            set
            {
                _photoThumbNail = value;
            }
        }

        /// <summary>
        /// BeginInit and EndInit must bracket the UriSource assignment. The image loads from
        /// photo.ImagePath, which must form an absolute Uri or the Uri constructor throws
        /// UriFormatException.
        /// </summary>
        public void SetThumbnail(Photo photo)
        {
            this.PhotoThumbNail = new BitmapImage();
            this.PhotoThumbNail.BeginInit();
            this.PhotoThumbNail.UriSource = new Uri(photo.ImagePath);      
            this.PhotoThumbNail.EndInit();
        }

        /// <summary>
        /// Does nothing when no Photo is linked. It prefers the Photo's ready ThumbnailImage and
        /// decodes from disk through SetThumbnail only as a fallback.
        /// </summary>
        public void LoadThumbnail()
        {
            if(FlickredPhoto == null)
            {
                return;
            }

            if (this.FlickredPhoto.ThumbnailImage != null)
            {
                this.PhotoThumbNail = FlickredPhoto.ThumbnailImage;
                return;
            }

            SetThumbnail(this.FlickredPhoto);
        }

        public void Activate(ActivationPurpose purpose)
        {
            if(_activator != null)
            {
                _activator.Activate(purpose);
            }
        }

        /// <summary>
        /// Rebinding the same activator is ignored and passing null detaches it. Binding a
        /// different activator while one is already attached throws InvalidOperationException.
        /// </summary>
        public void Bind(IActivator activator)
        {
            if(ReferenceEquals(_activator, activator))
            {
                return;
            }

            if(activator != null && _activator != null)
            {
                throw new System.InvalidOperationException();
            }

            _activator = activator;
        }
    }
}
