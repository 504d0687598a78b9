/*
 * Declares a busy flag that a shell view can both read and set.
 */
namespace ITraveller.Utils
{
    public interface IShellView
    {
        bool IsBusy { set; get; }
    }
}
