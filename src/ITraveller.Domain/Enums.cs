/*
 * Declares the enumerations shared by the domain types: where a comment came from, camera
 * exposure, flash and colour settings, and whether an entity was added, updated or deleted.
 */
namespace ITraveller.Domain
{
    public enum CommentOrgin
    {
        Flickr,
        Facebook
    }

    public enum ExposureMode
    {
        Manual = 0,
        NormalProgram = 1,
        AperturePriority = 2,
        ShutterPriority = 3,
        LowSpeedMode = 4,
        HighSpeedMode = 5,
        PortraitMode = 6,
        LandscapeMode = 7,
        Unknown = 8         
    }

    public enum FlashMode
    {
        FlashFired = 0,
        FlashNotFired = 1,
        Unknown = 2
    }
    public enum ColorRepresentation
    {
        sRGB = 0,
        Uncalibrated = 1
    }


    #region Enumerations
    public enum EntityStatus
    {
        /// <summary>
        /// No values are given here, so Added is zero and is what an unset EntityStatus field
        /// holds.
        /// </summary>
        Added,
        Updated,
        Deleted
    }
    #endregion
}
