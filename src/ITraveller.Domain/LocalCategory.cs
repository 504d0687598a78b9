/*
 * A user-defined photo category stored with db4o, identified by a Guid and shown with a small
 * thumbnail taken from one of its photos. Persisted properties call Activate for transparent
 * activation, as FlickrPhoto does. Either GetCategoryWithThumbnail overload builds the thumbnail
 * on demand, and equality rests on the Guid alone.
 */
using System;
using System.Windows.Media.Imaging;
using Db4objects.Db4o;
using Db4objects.Db4o.Activation;
using Db4objects.Db4o.TA;

namespace ITraveller.Domain
{
    public class LocalCategory : IActivatable
    {
        private Guid _id;
        private string _categoryName;
        private DateTime _dateCreated;
        private Photo _thumbNailFromPhoto;

        [Transient]
        private IActivator _activator;

        /// <summary>
        /// DateCreated uses local time, not UTC.
        /// </summary>
        public LocalCategory()
        {
            this.ID = Guid.NewGuid();
            this.DateCreated = DateTime.Now;
        }

        public Guid ID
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

        public string CategoryName
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _categoryName;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _categoryName = value;
            }
        }

        /// <summary>
        /// CategoryDescription and CategoryThumbNail are auto-properties and skip Activate.
        /// </summary>
        public string CategoryDescription { get; set; }

        public DateTime DateCreated
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _dateCreated;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _dateCreated = value;
            }
        }

        public BitmapImage CategoryThumbNail { get; set; }

        public Photo ThumbNailFromPhoto
        {
            get
            {
                Activate(ActivationPurpose.Read);
                return _thumbNailFromPhoto;
            }
            set
            {
                Activate(ActivationPurpose.Write);
                _thumbNailFromPhoto = value;
            }
        }

        /// <summary>
        /// Builds the thumbnail from the given photo without storing that photo in
        /// ThumbNailFromPhoto. Unlike the parameterless overload, a bad path or a null photo throws
        /// to the caller.
        /// </summary>
        public LocalCategory GetCategoryWithThumbnail(Photo photo)
        {
            this.CategoryThumbNail = new BitmapImage();
            this.CategoryThumbNail.BeginInit();
            this.CategoryThumbNail.UriSource = new Uri(photo.ImagePath);
            // Only the height is fixed, so the width scales to keep the aspect ratio.
            this.CategoryThumbNail.DecodePixelHeight = 50;
            this.CategoryThumbNail.EndInit();

            return this;
        }
        
        /// <summary>
        /// Uses the stored ThumbNailFromPhoto. A null photo or unusable path is caught and leaves
        /// CategoryThumbNail null, and the method returns this either way.
        /// </summary>
        public LocalCategory GetCategoryWithThumbnail()
        {
            try
            {
                this.CategoryThumbNail = new BitmapImage();
                this.CategoryThumbNail.BeginInit();
                this.CategoryThumbNail.UriSource = new Uri(this.ThumbNailFromPhoto.ImagePath);
                this.CategoryThumbNail.DecodePixelHeight = 50;
                this.CategoryThumbNail.EndInit();
            }
            catch (Exception)
            {
                this.CategoryThumbNail = null;
            }

            return this;
        }

        public void Activate(ActivationPurpose purpose)
        {
            if(_activator != null)
            {
                _activator.Activate(purpose);
            }
        }

        /// <summary>
        /// Same contract as FlickrPhoto.Bind: the same activator is ignored, null detaches, and a
        /// second, different activator throws InvalidOperationException.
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

        /// <summary>
        /// Two categories are equal exactly when their IDs match, so a copy loaded separately with
        /// the same Guid counts as equal. Null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var category = obj as LocalCategory;
            if(category != null)
            {
                if(ID == category.ID)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
