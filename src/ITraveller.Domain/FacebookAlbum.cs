/*
 * Holds a Facebook album's ids and name and keeps its cover image on disk in a FacebookThumbnails
 * folder under the working directory. SaveFacebookAlbumCover decodes JPEG bytes, writes them to a
 * file named after Id, and sets AlbumCover to that full path. LoadThumnbnailImage later reads that
 * file back into a small BitmapImage. Both the path and the file depend on Id, so Id should be set
 * before either method is called, and Dispose closes the stream the thumbnail was read from.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;

namespace ITraveller.Domain
{
    public class FacebookAlbum : IDisposable
    {       
        #region Properties
        public string AlbumId { get; set;}

        private string _albumCover;
        public string AlbumName { get; set; }

        public string Id { get; set;}

        public string AlbumCover
        {
            get 
            {
                // When no path has been set, one is built from the full folder path and Id, e.g.
                // Id 123 gives the folder path followed by \123.jpeg, and it is cached so later
                // reads return the same string.
                if (string.IsNullOrEmpty(_albumCover))
                {
                    DirectoryInfo userThumbnails = new DirectoryInfo("./FacebookThumbnails");
                    string userThumbnailsInfo = userThumbnails.FullName;

                    _albumCover = string.Format("{0}\\{1}{2}", userThumbnailsInfo, Id, ".jpeg");
                }
                return _albumCover; 
            }
            set { _albumCover = value; }
        }

        private BitmapImage _thumbnailImage;

        public BitmapImage ThumbnailImage
        {
            get { return _thumbnailImage; }
            set { _thumbnailImage = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Invalid JPEG bytes or a failed write raise an exception; the catch only rethrows it to
        /// the caller.
        /// </summary>
        public void SaveFacebookAlbumCover(byte[] coverInBytes)
        {
            try
            {
                //Check if there is a directory for userPhotos
                if (!Directory.Exists("./FacebookThumbnails"))
                {
                    // The folder is created only when it is missing, so the first save also works.
                    Directory.CreateDirectory("./FacebookThumbnails");
                }

                DirectoryInfo userThumbnails = new DirectoryInfo("./FacebookThumbnails");
                string fileName = userThumbnails.FullName;

                AlbumCover = string.Format("{0}\\{1}{2}", fileName, Id, ".jpeg");

                //Create a memory stream out of the bytes array
                MemoryStream memoryStream = new MemoryStream(coverInBytes);

                //Create a jpegbitmap decoder from the memorystream
                JpegBitmapDecoder jpgDecoder = new JpegBitmapDecoder(memoryStream,
                    BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default);

                //Get the image source from the frames collection
                BitmapSource bmpSource = jpgDecoder.Frames[0];

                //Create a file from bitmapsource
                using FileStream fs = new FileStream("./FacebookThumbnails/" + Id + ".jpeg", FileMode.Create);
                // A new JPEG is encoded from the first decoded frame only, so any further frames
                // are dropped.
                JpegBitmapEncoder newEncoder = new JpegBitmapEncoder();
                newEncoder.Frames.Add(BitmapFrame.Create(bmpSource));
                newEncoder.Save(fs);
                newEncoder.Frames.Clear();
                newEncoder = null;
                // The stream is also closed when an exception is thrown before this point.
                fs.Close(); //Close the stream right here

            }
            catch (Exception )
            {
                throw;
            }
        }

        public  FacebookAlbum LoadThumnbnailImage()
        {
            // Without Id there is no file name to read, so the album comes back with
            // ThumbnailImage unchanged.
            if (Id == null)
                return this;

            try
            {
                //Read the data from the disk
                byte[] imageData = File.ReadAllBytes(AlbumCover);

                //Create a memory stream from the byte array
                MemoryStream stream = new MemoryStream(imageData);

                //Create a new bitmap image
                ThumbnailImage = new BitmapImage();

                ThumbnailImage.BeginInit();

                // The memory stream stays open as StreamSource; Dispose is what closes it.
                ThumbnailImage.StreamSource = stream;
                // Only the height is set, so the width follows the image's aspect ratio and the
                // decoded thumbnail stays small.
                ThumbnailImage.DecodePixelHeight = 50;
                ThumbnailImage.EndInit();               

                return this;

            }
            catch (Exception)
            {
                // A missing cover file or a decode error leaves ThumbnailImage null instead of
                // throwing, so callers must allow for a null thumbnail.
                ThumbnailImage = null;
                return this;
            }
        }
        //IDisposable
        public void Dispose()
        {
            // Errors while closing the stream are swallowed, so disposing does not throw from
            // here.
            try
            {
                if (ThumbnailImage != null)
                {
                    ThumbnailImage.StreamSource.Close();
                    ThumbnailImage.StreamSource.Dispose();
                }
            }
            catch (Exception)
            {                
            }
        }           

        #endregion
   
    }
}
