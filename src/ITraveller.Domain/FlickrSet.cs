/*
 * Holds one Flickr photo set's id, title, description and thumbnail, and keeps a local JPEG copy
 * of that thumbnail in a FlickrThumbnails folder relative to the working directory.
 * SaveFlickrSetThumbnail downloads the image from FlickrSetThumbnailUrl and writes it to a file
 * named after the sanitized title. LoadFlickrThumbnail reads that file back into ThumbnailImage,
 * and Dispose closes the in-memory stream it attached. Both sides build the file name through
 * GetThumbnailFileTitle, so the saved and loaded names match.
 */
using System;
using System.Windows.Media.Imaging;
using Db4objects.Db4o.Activation;
using Db4objects.Db4o.TA;
using Db4objects.Db4o;
using System.ComponentModel;
using System.Windows;
using System.IO;
using System.Net;

namespace ITraveller.Domain
{
    public class FlickrSet : IDisposable
    {
        private string                  _flickrSetId;
        private string                  _flickrSetTitle;
        private string                  _flickrSetThumbnailUrl;
        private string                  _flickrSetThumbnailLocalPath;

        private BitmapImage             _thumbnailImage;

        public string FlickrSetId
        {
            get
            {
                return _flickrSetId;
            }
            set
            {
                _flickrSetId = value;
            }
        }

        public bool IsPendingToCreate { get; set; }

        public string FlickrSetTitle
        {
            get
            {
                return _flickrSetTitle;
            }
            set
            {
                _flickrSetTitle = value;
            }
        }

        public string Description { get; set; }

        public string FlickrSetThumbnailUrl
        {
            get
            {
                return _flickrSetThumbnailUrl;
            }
            set
            {
                _flickrSetThumbnailUrl = value;
            }
        }

        /// <summary>
        /// Computed on first read when unset or empty, then cached. A later title change does not
        /// alter a cached path unless the path is reset to null or empty.
        /// </summary>
        public string FlickrSetThumbnailLocalPath
        {
            get
            {
                if (String.IsNullOrEmpty(_flickrSetThumbnailLocalPath))
                {
                    _flickrSetThumbnailLocalPath = GetFlickrSetThumbnailPath();
                }
                return _flickrSetThumbnailLocalPath;
            }
            set
            {
                _flickrSetThumbnailLocalPath = value;
            }
        }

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
        /// Returns this for chaining. A null title leaves the thumbnail untouched, and any failure,
        /// such as a missing file, sets ThumbnailImage to null instead of throwing.
        /// </summary>
        public FlickrSet LoadFlickrThumbnail()
        {
            if (FlickrSetTitle == null)
            {
                return this;
            }

            try
            {
                // Reading the whole file into a MemoryStream lets the BitmapImage decode from
                // memory without keeping the file open.
                byte[] imageByteArray = System.IO.File.ReadAllBytes(FlickrSetThumbnailLocalPath);

                System.IO.MemoryStream tempMemoryStream = new System.IO.MemoryStream(imageByteArray);

                this.ThumbnailImage = new BitmapImage();
                this.ThumbnailImage.BeginInit();
                this.ThumbnailImage.StreamSource = tempMemoryStream;
                // Only the height is fixed, so the width scales to keep the aspect ratio.
                this.ThumbnailImage.DecodePixelHeight = 50;
                this.ThumbnailImage.EndInit();
                return this;
            }
            catch (Exception)
            {
                this.ThumbnailImage = null;
                return this;
            }
        }

        private string GetFlickrSetThumbnailPath()
        {
            var directoryInfo = new DirectoryInfo("./FlickrThumbnails");
            string currentPath = directoryInfo.FullName;

            return string.Format("{0}\\{1}{2}", currentPath, GetThumbnailFileTitle(), ".jpeg");
        }

        /// <summary>
        /// Replaces each character the file system forbids in a file name with an underscore; on
        /// Windows, for example, "Rome: Day 1" becomes "Rome_ Day 1". A null title becomes an empty
        /// name.
        /// </summary>
        private string GetThumbnailFileTitle()
        {
            var fileTitle = FlickrSetTitle ?? string.Empty;
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                fileTitle = fileTitle.Replace(invalidChar, '_');
            }
            return fileTitle;
        }

        /// <summary>
        /// Creates the folder if needed, downloads the URL, decodes the first JPEG frame and
        /// re-encodes it as the sanitized title plus .jpeg. FileMode.Create overwrites any existing
        /// file, so sets whose sanitized titles match share one file. Exceptions propagate to the
        /// caller.
        /// </summary>
        public void SaveFlickrSetThumbnail()
        {
            try
            {
                if (!Directory.Exists("./FlickrThumbnails"))
                {
                    Directory.CreateDirectory("./FlickrThumbnails");
                }
                var directoryInfo = new DirectoryInfo("./FlickrThumbnails");
                string currentPath = directoryInfo.FullName;

                using var wc = new WebClient();
                using Stream stream = wc.OpenRead(FlickrSetThumbnailUrl);
                var decoder = new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                BitmapSource s = decoder.Frames[0];
                using var filestream = new FileStream("./FlickrThumbnails/" + GetThumbnailFileTitle() + ".jpeg", FileMode.Create);
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(s));
                encoder.Save(filestream);
                encoder.Frames.Clear();
                encoder = null;
                filestream.Close();

                // Set only after the file has been written, so a failed download leaves the
                // previous path in place.
                FlickrSetThumbnailLocalPath = string.Format("{0}\\{1}{2}", currentPath, GetThumbnailFileTitle(), ".jpeg");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Closes the stream that LoadFlickrThumbnail attached. If the thumbnail has no
        /// StreamSource, the Close call throws, and that exception, like any other here, is
        /// swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.ThumbnailImage != null)
                {
                    this.ThumbnailImage.StreamSource.Close();
                    this.ThumbnailImage.StreamSource.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
