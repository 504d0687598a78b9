namespace ITraveller.Utils
{
    /// <summary>
    /// Marks a view model shown in the shell's left pane.
    /// </summary>
    public interface ILeftPainView
    {
    }
}
