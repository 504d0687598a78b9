using System.Threading.Tasks;

namespace ITraveller.ApplicationLogic
{
    /// <summary>
    /// The photo-sharing sign-in and sync that the view models call.
    /// </summary>
    public interface IFlickrService
    {
        Task<int> SyncWithFlickr();

        bool IsAuthenticatedWithFlickr();

        void StartAuthentication();

        void FinishAuthentication();
    }
}
