namespace ITraveller.ApplicationLogic
{
    /// <summary>
    /// Marks the service that stores local photos.
    /// </summary>
    public interface IPhotoService
    {
    }
}
