namespace ITraveller.ApplicationLogic
{
    /// <summary>
    /// Looks up message text by its number; the text is the number itself.
    /// </summary>
    internal static class ResourceStrings
    {
        internal static string av(int id)
        {
            return id.ToString();
        }
    }
}
