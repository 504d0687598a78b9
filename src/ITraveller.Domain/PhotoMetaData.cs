/*
 * Reads camera and exposure details from a photo file's embedded metadata with WPF's
 * BitmapMetadata and presents them as header/value pairs for display. GetPhotoMetaData loads the
 * metadata into _metaData on a background thread. It then builds the list by reading this
 * instance's own properties, each of which queries one metadata path through GetMetaInfo. Rows in
 * the returned list use the same type only as name/value holders, with no photo or metadata of
 * their own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace ITraveller.Domain
{
    public class PhotoMetaData
    {
        private Photo                   _photo;
        private BitmapMetadata          _metaData;

        public PhotoMetaData(Photo photo)
        {
            _photo                      = photo;
        }

        /// <summary>
        /// Used only by the object initializers in GetPhotoMetaData, so those rows carry no photo.
        /// </summary>
        private PhotoMetaData() { }
        
        public string MetaHeader { get; set; }
        public string MetaValue { get; set; }

        /// <summary>
        /// The properties below read _metaData, so they return meaningful values only after this
        /// call has loaded it; on a fresh instance GetMetaInfo yields null.
        /// </summary>
        public async Task<List<PhotoMetaData>> GetPhotoMetaData()
        {
            // Task.Run moves the file read off the caller's thread. DelayCreation defers decoding
            // the pixels, since only the metadata is needed here.
            return await Task.Run(() =>
            {
                var photoFrame      = BitmapFrame.Create(new Uri(_photo.ImagePath), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                _metaData           = (BitmapMetadata)photoFrame.Metadata;

                // A nullable value with no tag turns into an empty string through ToString, so
                // missing data shows as a blank value. CreationSoftware and ColorRepresentation
                // are not listed.
                return new List<PhotoMetaData>
                {
                    new PhotoMetaData{MetaHeader = "Manufacturer",MetaValue = this.EquipmentManufacturer},
                    new PhotoMetaData{MetaHeader = "Camera Model",MetaValue = this.CameraModel},
                    new PhotoMetaData{MetaHeader = "Exposure Time",MetaValue = this.ExposureTime.ToString()},
                    new PhotoMetaData{MetaHeader = "Aperture",MetaValue = this.LensAperture.ToString()},
                    new PhotoMetaData{MetaHeader = "Focal Length",MetaValue = this.FocalLength.ToString()},
                    new PhotoMetaData{MetaHeader = "Exposure Mode",MetaValue = this.ExposureMode.ToString()},
                    new PhotoMetaData{MetaHeader = "ISO",MetaValue = this.IsoSpeed.ToString()},
                    new PhotoMetaData{MetaHeader = "Flash Mode",MetaValue = this.FlashMode.ToString()},
                    new PhotoMetaData{MetaHeader = "Height",MetaValue = this.Height.ToString()},
                    new PhotoMetaData{MetaHeader = "Width",MetaValue = this.Width.ToString()}
                };
            });
        }

        /// <summary>
        /// Returns null both before metadata is loaded and when the path is absent. GetQuery is
        /// reached only for paths that ContainsQuery reports as present.
        /// </summary>
        private object GetMetaInfo(string infoQuery)
        {
            if(_metaData == null)
            {
                return null;
            }

            if(_metaData.ContainsQuery(infoQuery))
            {
                return _metaData.GetQuery(infoQuery);
            }
            return null;
        }

        public ExposureMode ExposureMode
        {
            get
            {
                // Goes through GetMetaInfo, so missing metadata falls back to Unknown.
                var exposureMode = (ushort?)GetMetaInfo("/app1/ifd/exif/subifd:{uint=34850}");

                switch (exposureMode)
                {
                    case 1: return ExposureMode.Manual;
                    case 2: return ExposureMode.NormalProgram;
                    case 3: return ExposureMode.AperturePriority;
                    case 4: return ExposureMode.ShutterPriority;
                    case 5: return ExposureMode.LowSpeedMode;
                    case 6: return ExposureMode.HighSpeedMode;
                    case 7: return ExposureMode.PortraitMode;
                    case 8: return ExposureMode.LandscapeMode;
                    default: return ExposureMode.Unknown;
                }
            }
        }

        /// <summary>
        /// The tag may come back boxed as a uint or another integer type. A uint is unboxed
        /// directly and anything else goes through Convert.ToUInt32, so a boxed ushort 4000 gives
        /// 4000.
        /// </summary>
        public uint? Width
        {
            get 
            {
                var width = GetMetaInfo("/app1/ifd/exif/subifd:{uint=40962}");
                return width == null ? default(uint?)
                    : width.GetType() == typeof(uint) ? (uint)width
                    : Convert.ToUInt32(width);
            }
        }

        public uint? Height
        {
            get 
            {
                var height = GetMetaInfo("/app1/ifd/exif/subifd:{uint=40963}");
                return height == null ? default(uint?)
                    : height.GetType() == typeof(uint) ? (uint)height
                    : Convert.ToUInt32(height);
            }
        }

        /// <summary>
        /// A missing tag gives an empty string rather than null, as in CameraModel and
        /// CreationSoftware.
        /// </summary>
        public string EquipmentManufacturer 
        {
            get 
            {
                var manf = GetMetaInfo("/app1/ifd/exif:{uint=271}");
                return manf == null 
                    ? string.Empty 
                    : (string)manf;
            }
        }

        public string CameraModel 
        {
            get 
            {
                var cameraModel = GetMetaInfo("/app1/ifd/exif:{uint=272}");
                return cameraModel == null 
                    ? string.Empty 
                    : (string)cameraModel;
            }
        }

        public string CreationSoftware 
        {
            get
            {
                var creationSoftware = GetMetaInfo("/app1/ifd/exif:{uint=305}");
                return creationSoftware == null 
                    ? string.Empty 
                    : (string)creationSoftware;
            }
        }
           
        public ColorRepresentation ColorRepresentation 
        {
            get 
            {
                // This unboxing has no null check, so when the tag is absent or metadata is not
                // loaded, the property throws instead of returning a default. Value 1 maps to sRGB
                // and anything else to Uncalibrated.
                var colorSpace = (ushort)GetMetaInfo("/app1/ifd/exif/subifd:{uint=40961}");
                return colorSpace == 0x0001 ? ColorRepresentation.sRGB : ColorRepresentation.Uncalibrated;
            }
        }

        public decimal? ExposureTime
        {
            get
            {
                var exposureTime = GetMetaInfo("/app1/ifd/exif/subifd:{uint=33434}");
                // A missing tag gives null. Otherwise ParseUnsigned divides out the packed
                // rational, the same way as for LensAperture and FocalLength.
                return exposureTime == null ? default(decimal?) : ParseUnsigned((ulong)exposureTime);
            }
        }

        public decimal? LensAperture
        {
            get
            {
                var lensApertur = GetMetaInfo("/app1/ifd/exif/subifd:{uint=33437}");
                return lensApertur == null ? default(decimal?) : ParseUnsigned((ulong)lensApertur);
            }
        }

        public decimal? FocalLength
        {
            get
            {
                var focalLength = GetMetaInfo("/app1/ifd/exif/subifd:{uint=37386}");
                return focalLength == null ? default(decimal?) : ParseUnsigned((ulong)focalLength);
            }
        }

        public ushort? IsoSpeed
        {
            get
            {
                // The nullable cast returns null when the tag is missing, but a value boxed as
                // another type throws InvalidCastException.
                return (ushort?)GetMetaInfo("/app1/ifd/exif/subifd:{uint=34855}");
            }
        }

        public FlashMode FlashMode
        {
            get
            {
                // The catch turns a missing tag or an unexpected boxed type into
                // FlashMode.Unknown.
                try
                {
                    var flashMode = (ushort)GetMetaInfo("/app1/ifd/exif/subifd:{uint=37385}");
                    // Only the lowest bit is tested: 25 (binary 11001) counts as fired and 16 as
                    // not fired.
                    bool flashFired = (flashMode % 2) == 1;

                    return flashFired ? FlashMode.FlashFired : FlashMode.FlashNotFired;
                }
                catch (Exception)
                {
                    return FlashMode.Unknown;
                }
            }
        }

        /// <summary>
        /// The low 32 bits are the numerator and the high 32 bits the denominator, so
        /// 0x000000C800000001 gives 1 / 200 = 0.005. A zero high half throws DivideByZeroException.
        /// </summary>
        private decimal ParseUnsigned(ulong exifValue)
        {
            return (decimal)(exifValue & 0XFFFFFFFF) / (decimal)((exifValue & 0XFFFFFFFF00000000) >> 32);
        }   
    }
}
