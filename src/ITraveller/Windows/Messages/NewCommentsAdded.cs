/*
 * Keeps the caller's list of UserPhotoComment, not a copy, and returns it from GetNewComments.
 * Changes made to the list by either side show up for both.
 */
using System.Collections.Generic;
using ITraveller.Domain;

namespace ITraveller.Windows.Messages
{
    public class NewCommentsAdded
    {
        private List<UserPhotoComment> _photoComments;

        public NewCommentsAdded(List<UserPhotoComment> photoComments)
        {
            _photoComments = photoComments;
        }

        public List<UserPhotoComment> GetNewComments()
        {
            return _photoComments;
        }
    }
}
