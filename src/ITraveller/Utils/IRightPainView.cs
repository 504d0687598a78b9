namespace ITraveller.Utils
{
    /// <summary>
    /// Marks a view model shown in the shell's right pane; the shell imports these through MEF.
    /// </summary>
    public interface IRightPainView
    {
    }
}
