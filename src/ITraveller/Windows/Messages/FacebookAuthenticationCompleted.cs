/*
 * Has no fields and only an empty constructor, so its type is its whole content.
 */
namespace ITraveller.Windows.Messages
{
    public class FacebookAuthenticationCompleted
    {
        public FacebookAuthenticationCompleted()
        { }
    }
}
